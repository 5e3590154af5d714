/*
 * Obstacle data that adds a removal TimeSpan; its XML loader defers to the base.
 */
using System;
using System.Xml;
using UnityEngine;

public class MPEObstacleData : MPEObjectData
{
	public TimeSpan removeTime;
	
	public override void SetDataFromXML(XmlNode node)
	{
		base.SetDataFromXML(node);
	}
}
