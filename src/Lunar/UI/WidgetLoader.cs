using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using Lunar.XML;

namespace Lunar.UI
{
  /// <summary>
  /// Reads back what UIWidget.Save writes: each element names a widget type, its value elements
  /// set the member of that name (the property, else the "_"-prefixed field; nested elements fill
  /// structs such as colour schemes and objects such as layer animations), "tab" and "layer"
  /// elements add window tabs and sprite layers, and "targets" paths are resolved once the whole
  /// tree exists.
  /// </summary>
  public static class WidgetLoader
  {
    private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly | BindingFlags.IgnoreCase;

    private static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

    private static readonly Dictionary<string, string> _aliases = new Dictionary<string, string>()
    {
      { "posx", "PositionX" }, { "posy", "PositionY" }, { "halign", "HorizontalAlign" }, { "valign", "VerticalAlign" }
    };

    /// <summary>
    /// Creates the widgets of the child elements of root under parent; links collects the target
    /// assignments to run once every widget exists.
    /// </summary>
    public static void CreateChildren(XMLNode root, Transform parent, List<Action> links)
    {
      foreach (XMLNode node in root.Children)
      {
        Type type = FindWidgetType(node.Name);
        if (type == null)
          continue;

        GameObject obj = new GameObject(node.Name);
        obj.transform.SetParent(parent);
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;

        Read((UIWidget)obj.AddComponent(type), node, links);
      }
    }

    /// <summary>
    /// Sets the widget's properties from its element and creates its children.
    /// </summary>
    public static void Read(UIWidget widget, XMLNode root, List<Action> links)
    {
      widget.Prepare();

      foreach (XMLNode node in root.Children)
      {
        if (node.Name == "targets")
        {
          foreach (XMLNode target in node.Children)
          {
            PropertyInfo property = typeof(UIWidget).GetProperty("Target" + target.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);
            string path = target.Value;
            if (property != null)
              links.Add(() => property.SetValue(widget, FindPath(widget.canvas, path)));
          }
        }
        else if (FindWidgetType(node.Name) != null)
        {
          continue;
        }
        else if (widget is UIWindow && node.Name == "tab")
        {
          Fill(((UIWindow)widget).AddTab(), node);
        }
        else if (widget is UISprite && node.Name == "layer" && node.Children.Count > 0)
        {
          Fill(((UISprite)widget).AddLayer(), node);
        }
        else
        {
          SetMember(widget, node);
        }
      }

      CreateChildren(root, widget.transform, links);
      widget.UpdateChildren();
    }

    /// <summary>
    /// The widget at a dotted path of names from a widget of the canvas down, or null.
    /// </summary>
    public static UIWidget FindPath(Graphics.GraphicCanvas canvas, string path)
    {
      if (canvas == null || string.IsNullOrEmpty(path))
        return null;

      string[] names = path.Split('.');
      UIWidget result = canvas.FindWidget<UIWidget>(names[0], false);
      for (int i = 1; i < names.Length && result != null; i++)
        result = result.FindWidget<UIWidget>(names[i], false);
      return result;
    }

    private static Type FindWidgetType(string name)
    {
      Type result;
      if (_types.TryGetValue(name, out result))
        return result;

      foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
      {
        Type[] types;
        try
        {
          types = assembly.GetTypes();
        }
        catch (ReflectionTypeLoadException e)
        {
          types = e.Types;
        }

        foreach (Type type in types)
        {
          if (type != null && type.Name == name && !type.IsAbstract && typeof(UIWidget).IsAssignableFrom(type))
            result = type;
        }
      }
      _types[name] = result;
      return result;
    }

    /// <summary>
    /// Sets every member named by a child element of node.
    /// </summary>
    private static void Fill(object target, XMLNode node)
    {
      foreach (XMLNode child in node.Children)
        SetMember(target, child);
    }

    private static void SetMember(object target, XMLNode node)
    {
      string key;
      if (!_aliases.TryGetValue(node.Name, out key))
        key = node.Name;

      for (Type type = target.GetType(); type != null; type = type.BaseType)
      {
        PropertyInfo property = type.GetProperty(key, Members);
        if (property != null && property.CanRead && property.GetSetMethod(true) != null)
        {
          property.SetValue(target, ReadValue(property.PropertyType, node, property.GetValue(target)));
          return;
        }
      }

      // Without a property, the serialized field of that name.
      for (Type type = target.GetType(); type != null; type = type.BaseType)
      {
        FieldInfo field = type.GetField(key, Members) ?? type.GetField("_" + key, Members);
        if (field != null && (field.IsPublic || field.IsDefined(typeof(SerializeField), false)))
        {
          field.SetValue(target, ReadValue(field.FieldType, node, field.GetValue(target)));
          return;
        }
      }
    }

    /// <summary>
    /// A nested element fills the current value (a boxed copy for structs); a value element is
    /// parsed as the member's type.
    /// </summary>
    private static object ReadValue(Type type, XMLNode node, object current)
    {
      if (node.Children.Count > 0 && current != null)
      {
        Fill(current, node);
        return current;
      }

      if (type == typeof(string))
        return node.Value;
      if (type.IsEnum)
        return Enum.Parse(type, node.Value, true);
      return Convert.ChangeType(node.Value, type, CultureInfo.InvariantCulture);
    }
  }
}
