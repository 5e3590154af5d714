/*
 * Structure record whose XML loading is entirely the inherited parsing; SetDataFromXML adds
 * nothing of its own.
 */
using System;

public class MPEStructureData : MPEObjectData
{
    public int maxLevel = 1;
    public TimeSpan buildTime;
    public TimeSpan[] upgradeTimes;
    public int[] upgradeCosts;

    public enum structureType { timeMachine };
    public structureType type;

    public MPEStructureData() { }

    public override void SetDataFromXML(System.Xml.XmlNode node)
    {
        base.SetDataFromXML(node);
    }
}
