/*
 * Loads collectible definitions from an XML resource into three lists and serves them through one
 * lazily created shared instance. CreateCollectibles fills all three lists at once. Every getter
 * and lookup first checks its own list and, when it is empty, rebuilds all three from the file, so
 * clearing one public list from outside also refreshes the other two. Lookups are linear scans by
 * id string.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

//Handles creation/access for all collectibles
public class CollectiblesManager
{
// the singleton instance of the CollectiblesManager
	private static CollectiblesManager _instance;
// the collections
	public List<NinjaScroll> ninjaScrolls = new List<NinjaScroll>();
	public List<ChronoFact> chronoFacts = new List<ChronoFact>();
	public List<Artifact> artifacts = new List<Artifact>();

	/// <summary>
	/// Private so instances come only through Instance; the lists are filled before the first
	/// caller can see them.
	/// </summary>
	private CollectiblesManager()
	{
		CreateCollectibles();
	}

	/// <summary>
	/// Created on first access and reused for every later call.
	/// </summary>
	public static CollectiblesManager Instance
	{
		get
    	{
        	if (_instance == null)
            	_instance = new CollectiblesManager();
        	return _instance;
    	}
	}
	
	public List<NinjaScroll> GetNinjaScrolls()
	{
		// An empty list triggers a reload; if the file defines no scrolls, each call reads and
		// parses the file again.
		if(ninjaScrolls.Count == 0) CreateCollectibles();
		
		return ninjaScrolls;
	}
	
	public List<ChronoFact> GetChronoFacts()
	{
		if(chronoFacts.Count == 0) CreateCollectibles();
		
		return chronoFacts;
	}

	public List<Artifact> GetArtifacts()
	{
		if(artifacts.Count == 0) CreateCollectibles();
		
		return artifacts;
	}
	
	void Awake ()
	{
	}
	
	//Builds up various collections from XML definition file
	void CreateCollectibles()
	{
		// Clearing first keeps a reload from appending duplicates to lists that still hold
		// entries.
		ninjaScrolls.Clear();
		chronoFacts.Clear();
		artifacts.Clear();
		
    	XmlDocument itemsDoc = new XmlDocument();
    	// The path is relative to a Resources folder and has no file extension, as Resources.Load
    	// expects.
    	TextAsset xmlFile = (TextAsset)Resources.Load("itemXML/collectibles", typeof(TextAsset));
    	itemsDoc.LoadXml(xmlFile.text);
    	 
		// Takes the first element with each container name anywhere in the document, then only its
		// direct children with the item tag.
		XmlNodeList nsNodes = ((XmlElement)(itemsDoc.GetElementsByTagName("ninjaScrolls")[0])).SelectNodes("ninjaScroll");
		XmlNodeList chronoNodes = ((XmlElement)(itemsDoc.GetElementsByTagName("chronoFacts")[0])).SelectNodes("fact");
		XmlNodeList artifactNodes = ((XmlElement)(itemsDoc.GetElementsByTagName("artifacts")[0])).SelectNodes("artifact");
		
		foreach (XmlNode itemNode in nsNodes)
    	{
    		NinjaScroll ninjaScroll = new NinjaScroll();
    		
    		// All fields are kept as raw text; level and year are not parsed into numbers.
    		ninjaScroll.id = itemNode.SelectSingleNode("id").InnerText;
    		ninjaScroll.info = itemNode.SelectSingleNode("info").InnerText;
    		ninjaScroll.level = itemNode.SelectSingleNode("level").InnerText;
    		
    		ninjaScrolls.Add(ninjaScroll);
    		
    	}		
		
		foreach (XmlNode itemNode in chronoNodes)
    	{
    		ChronoFact fact = new ChronoFact();
    		
    		fact.id = itemNode.SelectSingleNode("id").InnerText;
    		fact.title = itemNode.SelectSingleNode("title").InnerText;
    		fact.prefab = itemNode.SelectSingleNode("prefab").InnerText;
    		fact.info = itemNode.SelectSingleNode("info").InnerText;
    		fact.created = itemNode.SelectSingleNode("created").InnerText;
    		fact.year = itemNode.SelectSingleNode("year").InnerText;
    		fact.level = itemNode.SelectSingleNode("level").InnerText;
    		
    		chronoFacts.Add(fact);
    		
    	}		
    	
   		foreach (XmlNode itemNode in artifactNodes)
    	{
    		Artifact artifact = new Artifact();
    		
    		artifact.id = itemNode.SelectSingleNode("id").InnerText;
    		artifact.title = itemNode.SelectSingleNode("title").InnerText;
    		artifact.prefab = itemNode.SelectSingleNode("prefab").InnerText;
    		artifact.level = itemNode.SelectSingleNode("level").InnerText;
    		
    		artifacts.Add(artifact);
    		
    	}	
    	
    	
	} 
	
	//Returns the NinjaScroll definition for the specified id
	public NinjaScroll GetNinjaScroll(string scrollID)
	{
		if(ninjaScrolls.Count == 0) CreateCollectibles();
		
		foreach(NinjaScroll nScroll in ninjaScrolls)
		{
			// Ids compare by exact, case-sensitive string value; with duplicate ids the first one
			// in file order is returned.
			if(scrollID == nScroll.id) return nScroll;	
		}
		
		// Null means no match, so callers must check the result before using it.
		return null;
		
		
	}
	
	//Returns the ChronoFact definition for the specified id
	public ChronoFact GetChronoFact(string factID)
	{
		if(chronoFacts.Count == 0) CreateCollectibles();
		
		foreach(ChronoFact chronoFact in chronoFacts)
		{
			if(factID == chronoFact.id) return chronoFact;	
		}
		
		return null;
		
		
	}	
	
	//Returns the Artifact definition for the specified id
	public Artifact GetArtifact(string artifactID)
	{
		if(artifacts.Count == 0) CreateCollectibles();
		
		foreach(Artifact artifact in artifacts)
		{
			if(artifactID == artifact.id) return artifact;	
		}
		
		return null;
		
		
	}		
	
	void Start () {
		
	}
	
	void Update () {
	
	}    
    

}
