	/// <summary>
	/// Horizontal alignment choice; NONE is 0, so default(AlignHorizontal) is NONE.
	/// </summary>
	public enum AlignHorizontal {
		NONE,
		LEFT,
		MIDDLE,
		RIGHT
	}
