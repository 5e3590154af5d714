/*
 * Plain catalogue data with an overridable XML loader that does nothing here.
 */
using System.Xml;
using UnityEngine;

public class MPEObjectData
{
	public string itemName;
	public string iconName;
	public string modelName;
	public string currency;
	public float cost;

	public virtual void SetDataFromXML(XmlNode node)
	{
	}
}
