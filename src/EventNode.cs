/*
 * Flow node whose outputs mirror the members of an enum marked with EventAttribute. Choosing a
 * type replaces the outputs with one Flow output per member, each labelled with a member name. The
 * first Init scans the loaded assemblies into static tables that every instance shares, then
 * selects the first type found. FindFlow maps a raised enum value to the node linked from the
 * output at that value's position, and EvaluateOutput returns the output's stored text.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using Lunar.Script.Runtime;

[Node("Lunar/Flow/Event")]
public class EventNode : Node
{
	/// <summary>
	/// Display names of the found event types, filled in the same order that eventTypes enumerates.
	/// </summary>
	private static GUIContent[] eventTypeList = null;
	
	private string eventTypeName;
	private Type eventType;
	
	/// <summary>
	/// Maps each EventAttribute contextText to its enum type. It is static and built only while
	/// null, so the assembly scan runs once for all nodes.
	/// </summary>
	private static Dictionary<string, Type> eventTypes = null;
	/// <summary>
	/// Labels for the current outputs. The AddOutput and RemoveOutput overrides keep this list in
	/// step with the outputs they add and remove.
	/// </summary>
	private List<string> eventEnums = new List<string>();
	
	public EventNode()
	{
	}	
	
	public override void Init(Vector2 pos)
	{
		if (eventTypes == null) 
		{
			InitEventTypes();
		}
		InitBox("Event", pos);		
		AllowOutputExpansion(999, "Flow", ConnectionKind.Flow);
		// Selects the first type in dictionary enumeration order. If no event types were found, no
		// type is selected.
		if (eventTypes.Count > 0)
		{
			foreach (KeyValuePair<string, Type> pair in eventTypes)
			{
				SelectReceiverType(pair.Key);
				break;
			}
		}
	}
    
    static void InitEventTypes()
    {
    	eventTypes = new Dictionary<string, Type>();			
		// Only assemblies whose full name contains "Assembly" or that use this one (a game's) are
		// scanned, plus the executing one, which is added if the filter missed it.
		List<Assembly> assemblies = AppDomain.CurrentDomain.GetAssemblies().Where((a) => a.FullName.Contains("Assembly") || a.GetReferencedAssemblies().Any((r) => r.FullName == Assembly.GetExecutingAssembly().FullName)).ToList();
		if (!assemblies.Contains(Assembly.GetExecutingAssembly())) assemblies.Add(Assembly.GetExecutingAssembly());
		foreach (Assembly assembly in assemblies)
		{			
			IEnumerable<Type> types = assembly.GetTypes().Where((T) => T.IsEnum);
			foreach (Type type in types)
			{
				object[] attributes = type.GetCustomAttributes(typeof(EventAttribute), false);
				if (attributes.Length > 0)
				{
					EventAttribute attribute = (EventAttribute)attributes[0];			
					// Indexer assignment means a duplicate contextText keeps the last type scanned
					// instead of throwing.
					eventTypes[attribute.contextText] = type;
				}
			}
		}
		
		eventTypeList = new GUIContent[eventTypes.Count];
		int index = 0;
		foreach (KeyValuePair<string, Type> pair in eventTypes)
		{
			eventTypeList[index] = new GUIContent(pair.Key);
			index++;
		}
    }
    
    public override string EvaluateOutput(NodeOutput output)
    {
    	return output.text;
    }

	/// <summary>
	/// The node linked to the flow output of evt, or null when evt is not of the chosen type or
	/// that output is not linked.
	/// </summary>
	public Node FindFlow(Enum evt)
	{
		if (evt.GetType() != eventType) return null;
		// The output index is the member's integer value, so a member with value 2 goes to the
		// third output.
		NodeOutput output = Outputs[Convert.ToInt32(evt)];
		// Only the first connection of that output is followed.
		return output.connections.Count > 0 ? output.connections[0].body : null;
	}
    
	protected void SelectReceiverType(string typeName)
	{
		if (typeName == null) return;
		// Reselecting the current type returns early and keeps the existing outputs.
		if (eventTypeName != null && eventTypeName.Equals(typeName)) return;
		
		// The loop ends only because the RemoveOutput override shrinks eventEnums on every call.
		while (eventEnums.Count > 0)
		{
			RemoveOutput();
		}
		
		eventTypeName = typeName;
		// eventType must be set before the AddOutput calls below, because the override uses it to
		// name each new output.
		eventType = eventTypes[eventTypeName];
		
		// Example: an enum of 3 members sets the limit to 3 and the loop adds three outputs.
		maxOutputs = Enum.GetValues(eventType).Length;
		
		for (int i = 0; i < maxOutputs; i++)
		{									
			AddOutput();
		}		
	}
    
	protected override void DrawInputs()
	{
		for (int i = 0; i < eventEnums.Count; i++)
		{
			GUILayout.BeginHorizontal();
			GUILayout.Label(eventEnums[i]);
			GUILayout.EndHorizontal();
		}
	}
    
	protected override int CountLines()
	{
		return base.CountLines() + 1;
	}      
		
	protected override NodeOutput AddOutput()
	{
		NodeOutput output = base.AddOutput();
		if (output != null)
		{			
			// A name is added only when the base actually created an output. The name is that of
			// the member whose value equals the new output's index.
			eventEnums.Add(Enum.ToObject(eventType, eventEnums.Count).ToString());
		}
		return output;
	}
	
	protected override void RemoveOutput()
	{
		eventEnums.RemoveAt(eventEnums.Count - 1);
		
		base.RemoveOutput();
	}
	
	protected override Node.Size GetSize()
	{
		return Node.Size.Normal;
	}
}
