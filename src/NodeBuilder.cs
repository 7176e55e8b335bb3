/*
 * Lays out and wires nodes into a NodeScript in call order. ConcatNode appends a node to the right
 * of the previous one and links its first input to that node's first output. ConcatInput places
 * value nodes below the last chained node and feeds their first output into its inputs 1, 2 and
 * onward.
 */
using Lunar.Script.Runtime;
using System;
using UnityEngine;

public class NodeBuilder
{
    private Node lastNode = null;
    private NodeScript targetScript = null;
    private int lastInputIndex = 0;

    public NodeBuilder(NodeScript targetScript)
    {
        this.targetScript = targetScript;
    }

    public void ConcatNode(Node newNode)
    {
        Vector2 nextPosition = Vector2.zero;

        if (lastNode != null)
        {
            float xOffset = 80;
            // Uses the node count before adding: a previous node at x 100, width 150, y 50 gives x
            // 330 and y 70 when the count is even, or y 30 when it is odd.
            float yOffset = (targetScript.NodeCount % 2 == 0) ? 20 : -20;

            nextPosition = new Vector2(lastNode.rect.x + lastNode.rect.width + xOffset, lastNode.rect.y + yOffset);
        }
        targetScript.AddNode(newNode);
        newNode.Init(nextPosition);

        if (lastNode != null)
            newNode.Inputs[0].ApplyConnection(lastNode.Outputs[0]);

        lastInputIndex = 0;
        lastNode = newNode;
    }

    public void ConcatInput(Node newNode, int val)
    {
        ConcatInput(newNode, val.ToString());
    }

    public void ConcatInput(Node newNode, Enum enumVal)
    {
        ConcatInput(newNode, Convert.ToInt32(enumVal));
    }

    public void ConcatInput(Node newNode, string val)
    {
        Vector2 nextPosition = Vector2.zero;

        if (lastNode != null)
        {
            float xOffset = -20;
            // Rows step 100 down, using the index before it is incremented below: the first input
            // node goes at y+120, the second at y+220.
            float yOffset = 20 + (lastInputIndex + 1) * 100;

            nextPosition = new Vector2(lastNode.rect.x + xOffset, lastNode.rect.y + yOffset);
        }

        if (!targetScript.ContainsNode(newNode))
        {
            targetScript.AddNode(newNode);
            newNode.Init(nextPosition);
        }

        if (lastNode != null)
        {
            lastInputIndex++;
            // Input 0 is left to the ConcatNode chain. AddInput is tried once when the index
            // passes the end, and the value is not set if no input was added.
            if (lastInputIndex >= lastNode.Inputs.Count)
                lastNode.AddInput();

            if (lastInputIndex >= lastNode.Inputs.Count)
            {
                Debug.LogError("It is not possible to add more inputs to " + lastNode.name);
                return;
            }

            lastNode.Inputs[lastInputIndex].ApplyConnection(newNode.Outputs[0]);
        }

        if (val != null)
            newNode.Outputs[0].text = val;
    }
}
