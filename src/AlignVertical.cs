	/// <summary>
	/// Vertical alignment choice; NONE is 0, so unset fields hold NONE by default.
	/// </summary>
	public enum AlignVertical {
		NONE,
		TOP,
		MIDDLE,
		BOTTOM
	}
