//////////////////////////////////////////////////
// This is auto-generated file. Do NOT modify!! //
//////////////////////////////////////////////////

using System;
using UnityEngine;

/// <summary>
/// Holds one item's record as plain fields; as a struct, assigning it copies every field.
/// </summary>
public struct ItemData
{
	public EItemID			id;
	public String			name;
	public EItemType		type;
	/// <summary>
	/// Up to three effects per item, held as separate fields rather than an array.
	/// </summary>
	public EItemEffect		effect00;
	public EItemEffect		effect01;
	public EItemEffect		effect02;
	public int				value;
	public int				descriptionID;
	public EItemRarity		rarity;
	public int				groupID;
	public int				price;
};
