/*
 * Attributes that carry one context text each. NodeTypes reads the first NodeAttribute on each
 * concrete Node subclass and stores its contextText as that type's path. EventAttribute may only
 * be placed on enums.
 */
using System;

namespace Lunar.Script.Runtime
{
    public class NodeAttribute : Attribute
    {
        public string contextText { get; private set; }

        public NodeAttribute(string ReplacedContextText)
        {
            contextText = ReplacedContextText;
        }
    }
    /// <summary>
    /// Event node
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum)]
    public class EventAttribute : Attribute
    {
        public string contextText { get; private set; }

        public EventAttribute(string ReplacedContextText)
        {
            contextText = ReplacedContextText;
        }
    }
}
