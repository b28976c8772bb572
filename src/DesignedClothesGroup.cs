using System.Collections.Generic;

/// <summary>
/// Holds a clothes model group together with the designed items made from it.
/// </summary>
public class DesignedClothesGroup
{	
	protected List< DesignedClothesItem > _items ;
	
	public DesignedClothesGroup( Fashion.ClothesModelGroup group )
	{
		_items       = new List<DesignedClothesItem>();
		Name         = group.Name;
		Image        = group.Image;
		ModelsGroup = group;
	}
	
	/// <summary>
	/// Gets or sets the name.
	/// </summary>
	/// <value>The name.</value>
	public string Name
	{
		get;
		set;
	}
	
	/// <summary>
	/// Gets or sets the item image.
	/// </summary>
	/// <value>The item image.</value>
	public GenericImage Image
	{
		get;
		set; 
	}

	/// <summary>
	/// Gets or sets the models group.
	/// </summary>
	/// <value>The model group.</value>
	public Fashion.ClothesModelGroup ModelsGroup 
	{
		get;
		set;
	}
	
	public void AddClothesItem( DesignedClothesItem item )
	{
		_items.Add( item );
	}
	
	public System.Collections.ObjectModel.ReadOnlyCollection< DesignedClothesItem > GetClothesItems()
	{
		return _items.AsReadOnly();
	}
	
	/// <summary>
	/// Returns the live list, so changes made by the caller change this group directly.
	/// </summary>
	public List< DesignedClothesItem > GetEditableClothesItems()
	{
		return _items;
	}
	
}
