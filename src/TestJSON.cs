/*
 * Logs a round trip through the SavedData JSON methods: Start serializes a Foo built in code,
 * fills a second Foo from a hand-written string, reads values from it, changes one and serializes
 * again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TestJSON : MonoBehaviour
	{
	[Serializable]
	public class Junker
		{
		public int yum = 1;
		}
		
	[Serializable]
	public class Foo : SavedData
		{
		public Dictionary<string, Junker> junkerDict = new Dictionary<string, Junker>();
		public List<Junker> junkerList = new List<Junker>();
		}
		
	public Foo foo;
	public Foo bar;
	
	void Start()
		{
		// The four Junkers get yum 0 to 3, so they stand apart from the default of 1 in the logged
		// JSON.
		foo = new Foo();
		
		Junker i_j1 = new Junker();
		i_j1.yum = 0;
		
		Junker i_j2 = new Junker();
		i_j2.yum = 1;
		
		Junker i_j3 = new Junker();
		i_j3.yum = 2;
		
		Junker i_j4 = new Junker();
		i_j4.yum = 3;
		
		foo.junkerDict.Add("a", i_j1);
		foo.junkerDict.Add("b", i_j2);
		foo.junkerList.Add(i_j3);
		foo.junkerList.Add(i_j4);
		
		Debug.Log("foo JSON: " + foo.ToJSONString());
		
		bar = new Foo();
		// The input holds trailing commas, an empty object, an unknown field, nested unknown
		// dictionaries and lists, and a line starting with //.
		bar.SetFromJSONString(
			"\n" +
			"            {\n" +
			"            \"junkerDict\" : {\n" +
			"                \"three\" : {\n" +
			"                    \"yum\":4,\n" +
			"                },\n" +
			"                \"four\":{\n" +
			"                    \"yum\":5,\n" +
			"                },\n" +
			"            },\n" +
			"            \"junkerList\" : [\n" +
			"                {\"yum\":6, },\n" +
			"                {\"yum\":7, },\n" +
			"                {},\n" +
			"                {\"yum\":8, \"extraField\" : 9,},\n" +
			"                {\"wackyDict\" : {\n" +
			"                        \"alpha\" : \"you don't know me\",\n" +
			"                        \"beta\" : 10,\n" +
			"                    },\n" +
			"                },\n" +
			"                {\"wackyList\" : [\n" +
			"                        {\"gamma\" : 1},\n" +
			"                        {\"gamma\" : 2},\n" +
			"                    ],\n" +
			"                },\n" +
			"                // {\"yum\":9,},\n" +
			"            ],\n" +
			"            }\n" +
			"        "
			);
		
		Debug.Log("bar JSON: " + bar.ToJSONString());
		
		// The dictionary and list indexers throw if parsing left out key four or left fewer than
		// two entries; index 3 below likewise needs four entries.
		Debug.Log("bar.junkerDict[\"four\"].yum: " + bar.junkerDict["four"].yum);
		Debug.Log("bar.junkerList[1].yum: " + bar.junkerList[1].yum);
		
		bar.junkerList[3].yum = 20;
		
		Debug.Log("bar JSON (after mod): " + bar.ToJSONString());
		}
	}
