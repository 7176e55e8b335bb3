using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Lunar.Database.Core;
using Lunar.Script.Runtime;

/// <summary>
/// Selects the field Name (a key, label or path) of a database Object (a node ID) and gives the
/// field's node ID, its value and its children's IDs ("" and none when there is no such field).
/// </summary>
[Node("Lunar/Input/Field")]
public class FieldSelectNode : Node
{
	public FieldSelectNode()
	{
	}
	
	public override void Init(Vector2 pos)
	{
		CreateInput("Object", ConnectionKind.Object);
		CreateInput("Name", ConnectionKind.String);
		CreateOutput("Object", ConnectionKind.Object);
		CreateOutput("Value", ConnectionKind.String);
		CreateOutput("Collection", ConnectionKind.Collection);
		InitBox("Field Select", pos);
	}

	private LunarNode Field()
	{
		ulong id;
		ulong.TryParse(EvaluateInput(Inputs[0]), out id);
		LunarNode node = parent.Database.FindNode(id);
		return node == null ? null : DatabaseInputNode.Find(node, EvaluateInput(Inputs[1]));
	}

	public override string EvaluateOutput(NodeOutput output)
	{
		LunarNode field = Field();
		if (field == null) return "";
		return output.name == "Value" ? field.GetValue<string>() ?? "" : field.ID.ToString();
	}

	public override void EvaluateCollection(List<string> values)
	{
		LunarNode field = Field();
		if (field != null) values.AddRange(field.Children.Select(c => c.ID.ToString()));
	}
}
