/*
 * Generates C# wrapper classes from the schema classes of an assembly. GenerateClasses picks every
 * class whose namespace is exactly "<project>.Schema" and hands each one to ExportClass.
 * ExportClass walks the class's instance fields and decides how each is stored: as a single node
 * value, a wrapped object, a keyed collection, an enum-keyed dictionary or a permission bitmask.
 * It writes a LunarWatcher subclass line by line through LunarClass. Each field's child key is its
 * 1-based position in the reflected field list, and the constructor, OnChildAdd, GetLabelForNode
 * and GetKeyForLabel all use that same key.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using Lunar;
using Lunar.Orm;

namespace Lunar.Database.Generator
{
    public class LunarSchema
    {
        static Dictionary<string, int> dd;

        /// <summary>
        /// Maps a reflected type to the C# spelling written into generated code. Generic types
        /// recurse on their arguments, so List&lt;Int32&gt; becomes "List&lt;int&gt;". Other
        /// non-primitive types use their full name with nested-type '+' turned into '.' and the
        /// "OniORM." prefix dropped; schema classes use the name of their generated model class.
        /// </summary>
        private static string ConvertTypeName(Type type)
        {
            if(type.IsPrimitive == false && type!= typeof(string) && type!= typeof(DateTime))
            {
                // GetGenericArguments returns an empty array for a non-generic type, so only
                // constructed generic types such as List<Int32> take the first branch.
                Type[] genericTypes = type.GetGenericArguments();
                string typeName;
                if (genericTypes.Length > 0)
                {
                    // A reflected generic name carries an arity suffix, so "Dictionary`2" becomes
                    // "Dictionary". Only the short name is kept, so the generated file needs a
                    // using directive for the generic's namespace. For example, Dictionary<String,
                    // Int32> is written as "Dictionary<string, int>".
                    typeName = type.Name.Split('`')[0] + "<";
                    string generics = string.Empty;
                    foreach (Type generic in genericTypes)
                    {
                        string genericName = ConvertTypeName(generic);
                        if (generics.Length > 0)
                        {
                            generics += ", ";
                        }
                        generics += genericName;
                    }
                    typeName += generics + ">";
                }
                else
                {
                    // FullName writes a nested type as Outer+Inner. For example,
                    // "Game.Schema.Player+Stats" becomes "Game.Schema.Player.Stats" after the '+'
                    // is replaced.
                    typeName = type.FullName;
                    typeName = typeName.Replace('+', '.');
                    typeName = typeName.Replace("OniORM.", string.Empty);
                    // A schema class is generated as <project>.Model.<Name>, so it is written by that name.
                    if (type.IsClass && type.Namespace != null && type.Namespace.EndsWith(".Schema"))
                    {
                        // Removing the last 6 characters drops "Schema" but keeps the preceding
                        // dot. So a class Player in "Game.Schema" is written as "Game." + "Model."
                        // + "Player", giving "Game.Model.Player".
                        typeName = type.Namespace.Substring(0, type.Namespace.Length - 6) + "Model." + type.Name;
                    }
                }
                string[] parts = typeName.Split('.');
                typeName = string.Empty;
                int index = 0;
                foreach (string part in parts)
                {
                    if (typeName.Length > 0)
                    {
                        typeName += '.';
                    }
                    ++index;
                    typeName += part;
                }
                return typeName;
            }
            else
            {
                // DateTime and string reach this branch along with the primitives, and only
                // DateTime has no C# keyword.
                if (type == typeof(DateTime))
                {
                    return "DateTime";
                }
                else if (type == typeof(bool))
                {
                    return "bool";
                }
                else if (type == typeof(float))
                {
                    return "float";
                }
                else if (type == typeof(byte))
                {
                    return "byte";
                }
                else if (type == typeof(string))
                {
                    return "string";
                }
                else if (type == typeof(UInt32))
                {
                    return "uint";
                }
                else if (type == typeof(Int32))
                {
                    return "int";
                }
                else if (type == typeof(UInt64))
                {
                    return "ulong";
                }
                else if (type == typeof(UInt32))
                {
                    return "uint";
                }
                else if (type == typeof(Int64))
                {
                    return "long";
                }
                else if (type == typeof(double))
                {
                    return "double";
                }
                else if (type == typeof(char))
                {
                    return "char";
                }
                else
                {
                    // Unlisted primitives such as short, sbyte or ushort come out as "???" plus the
                    // type name. The generated file will not compile until a case is added here.
                    return "???" + type.Name;
                }
            }


        }
        /// <summary>
        /// Builds property and method names from field names, so "score" becomes "Score". Null or
        /// empty input gives an empty string, and the rest of the string is left as it is.
        /// </summary>
        private static string UppercaseFirst(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return string.Empty;
            }
            return char.ToUpper(s[0]) + s.Substring(1);
        }

        /// <summary>
        /// Writes the wrapper class for one schema type. Each field is classified and its members
        /// are written straight away. The per-field switch cases and constructor lines are
        /// collected in lists and written after the loop as single methods. Finally the file is
        /// generated at outputPath. Fields are processed in the order type.GetFields returns them.
        /// </summary>
        protected static void ExportClass(string projectName,string outputPath, Type type)
        {
            string partialized = string.Empty;
            // The attribute is looked up with inherit set to true, so a base class marked partial
            // also makes its subclasses partial. A partial generated class can be extended by a
            // hand-written partial declaration of the same name.
            object[] isPartial = type.GetCustomAttributes(typeof(LunarPartialAttribute), true);
            if (isPartial != null && isPartial.Length > 0)
            {
                partialized = "partial ";
            }
            string searchableKeyName = null;
            LunarClass file = new LunarClass(projectName,type.Name, true);
            // The generated class keeps the schema class's name and derives from LunarWatcher. Its
            // own constructor, written at the end, passes the target node to the base class.
            file.AddLine(1, "public " + partialized + "class " + type.Name+ ": LunarWatcher");
            file.AddLine(1, "{");
            

            // Each list gathers one kind of generated line across all fields. createMethods and
            // onDefaults form the constructor body, and the others become case labels of the
            // override switches written after the loop.
            List<string> createMethods = new List<string>();
            List<string> onChildAdds = new List<string>();
            List<string> onChildRemoves = new List<string>();
            List<string> onLabels = new List<string>();
            List<string> onValues = new List<string>();
            List<string> onDefaults = new List<string>();
            List<string> onKeyFetches = new List<string>();

            // count is the field's child key and starts at 1. No field ever gets key 0, which the
            // generated GetKeyForLabel returns for an unknown label. Inserting, removing or
            // reordering schema fields shifts the keys of every later field.
            int count = 0;
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                count++;
                // A trailing "s" marks the field as a collection. "items" gives plural "items" and
                // singular "item", while "score" gives singular "score" and plural "scores".
                bool isPluralOnOriginal = field.Name.EndsWith("s");
                bool primitiveExpressed = false;
                string singular,plural;
                if (isPluralOnOriginal)
                {
                    plural = field.Name;
                    singular = plural.Substring(0, plural.Length - 1);
                }
                else
                {
                    singular = field.Name;
                    plural = singular + "s";
                }
                // A trailing underscore lets a single-valued field end in "s". For "status_", the
                // name does not end in "s", so it stays single and becomes singular "status" with
                // plural "statuss".
                if(singular.EndsWith("_"))
                {
                    singular = singular.Substring(0, singular.Length - 1);
                    plural = singular + "s";
                }
                // The attribute names are applied after the derived ones. Setting only the
                // singular leaves the derived plural in place, and the other way round.
                object[] customSingularName = field.GetCustomAttributes(typeof(LunarSingularAttribute), true);
                if (customSingularName != null && customSingularName.Length > 0)
                {
                    LunarSingularAttribute lsa = (LunarSingularAttribute)customSingularName[0];
                    singular = lsa.name;
                }
                object[] customPluralName = field.GetCustomAttributes(typeof(LunarPluralAttribute), true);
                if (customPluralName != null && customPluralName.Length > 0)
                {
                    LunarPluralAttribute lpa = (LunarPluralAttribute)customPluralName[0];
                    plural = lpa.name;
                }
                string typeName = ConvertTypeName(field.FieldType);
                string lunarType;
                bool isLunarPermission = false;
                bool isDictionary = false;
                bool isNode = false;
                bool isNullable = false;
                bool isAttachedUser = false;
                bool isEnum = field.FieldType.IsEnum;
                string defaultValues = null;
                if (field.Name.ToLower().Equals("users"))
                {
                    isAttachedUser = false;
                }

                // DateTime and File values are held directly in a node rather than wrapped in a
                // generated class. This flag keeps them out of the class-wrapper branch below.
                if(field.FieldType == typeof(DateTime) || field.FieldType == typeof(File))
                {
                    primitiveExpressed = true;
                }
                // This attribute is read from the field's type, not from the field, so marking a
                // type once makes every field of that type node-valued.
                object[] customPrimitive = field.FieldType.GetCustomAttributes(typeof(LunarPrimitiveAttribute),true);
                if(customPrimitive != null && customPrimitive.Length>0)
                {
                    primitiveExpressed = true;
                }
                // Several defaults are joined with a newline and three tabs, so each lands on its
                // own indented line in the generated constructor. For example, two attributes "$ =
                // 1;" and "Load();" become two constructor lines.
                object[] customDefault = field.GetCustomAttributes(typeof(LunarDefaultAttribute), true);
                if (customDefault != null && customDefault.Length > 0)
                {
                    foreach(LunarDefaultAttribute default_  in customDefault)
                    {
                        if (!string.IsNullOrEmpty(defaultValues)) {
                            defaultValues += "\n\t\t\t";
                        }
                        defaultValues += default_.value;
                    }
                }
                object[] customSearchable = field.GetCustomAttributes(typeof(LunarSearchableAttribute), true);
                if (customSearchable != null && customSearchable.Length > 0)
                {
                    searchableKeyName = singular;
                }
                object[] isDictionaryAttr = field.GetCustomAttributes(typeof(LunarDictionaryAttribute), true);
                if (isDictionaryAttr != null && isDictionaryAttr.Length > 0)
                {
                    isDictionary = true;
                }
                object[] isLinkAttr = field.GetCustomAttributes(typeof(LunarLinkAttribute), true);
                if (isLinkAttr != null && isLinkAttr.Length > 0)
                {
                    isNode = true;
                }
                object[] isNullableAttr = field.GetCustomAttributes(typeof(LunarNullableAttribute), true);
                if (isNullableAttr != null && isNullableAttr.Length > 0)
                {
                    isNullable = true;
                }
                // A permission field is never treated as a collection, even if its name ends in
                // "s". Its value is a single node holding an int bitmask.
                object[] bitMaskType = field.GetCustomAttributes(typeof(LunarPermissionAttribute), true);
                if (bitMaskType != null && bitMaskType.Length > 0)
                {
                    isPluralOnOriginal = false;
                    isLunarPermission = true;
                    lunarType = "LunarNode";
                    primitiveExpressed = true; 
                }
                else if (isEnum)
                {
                    lunarType = "LunarNode";
                    primitiveExpressed = true;
                }
                else if (isNode)
                {
                    lunarType = "LunarNode";
                    primitiveExpressed = true; 
                }
                else if (field.FieldType.IsClass && field.FieldType != typeof(string) && primitiveExpressed == false)
                {
                    object[] isLinkType = field.GetCustomAttributes(typeof(LunarLinkAttribute), true);
                    if (isLinkType != null && isLinkType.Length > 0)
                    {
                        lunarType = "Link";
                    }
                    else
                    {
                        lunarType = "Struct";
                    }
                    lunarType = typeName;
                }
                else
                {
                    // This branch handles value types, strings and types already marked
                    // node-valued. All of them end up as a raw LunarNode whose value is read and
                    // written through GetValue and SetValue with the C# type name.
                    switch (typeName.ToLower())
                    {
                        case "byte":
                            lunarType = "Byte";
                            break;
                        case "int32":
                        case "int":
                            lunarType = "Int";
                            break;
                        case "float":
                            lunarType = "Float";
                            break;
                        case "bool":
                            lunarType = "Bool";
                            break;
                        case "string":
                            lunarType = "String";
                            break;
                        // A File field reaches this switch because the check above marked it
                        // node-valued, which skips the class branch. ConvertTypeName gives
                        // "Lunar.Orm.File", whose lower-case form matches here, so the generated
                        // code uses LunarBlob as its type.
                        case "lunar.orm.file":
                        case "lunar.orm.bitmap":
                            typeName = "LunarBlob";
                            lunarType = "Blob";
                            break;
                        case "datetime":
                            lunarType = "Timestamp";
                            break;
                        default:
                            lunarType = "???";
                            break;
                    }
                    lunarType = "LunarNode";
                    primitiveExpressed = true;
                }
                file.AddLine(2, "// #" + count + " " + singular);
                
                // For each enum name at declaration position i, this writes a CanX method that
                // tests bit i and a SetX method that flips bit i. For example, with enum {Read,
                // Write, Admin} and a value of 5 (binary 101), CanWrite tests 1<<1 = 2 and returns
                // false, and SetWrite(true) makes the value 5^2 = 7. Bits follow declaration
                // order, not the enum's numeric values.
                if(isLunarPermission)
                {
                    LunarPermissionAttribute lbma = (LunarPermissionAttribute)bitMaskType[0];
                    file.AddLine(2,"private LunarNode _"+singular+";");
                    file.AddLine();
                    string[] enumKeys = Enum.GetNames(lbma.EnumType);
                    for (int i = 0; i < enumKeys.Length;i++)
                    {
                        string key = enumKeys[i];
                        file.AddLine(2, "public bool Can" + key + "()");
                        file.AddLine(2, "{");
                        file.AddLine(3, "return (_"+ singular +".GetValue<int>() & (1 << " + i +"))!=0;");
                        file.AddLine(2, "}");
                        file.AddLine();

                        file.AddLine(2, "public void Set" + key + "(bool val)");
                        file.AddLine(2, "{");
                        // SetX flips the bit only when its state differs from the requested one,
                        // so the XOR always sets or clears the bit as asked instead of toggling
                        // it.
                        file.AddLine(3,"if (Can"+ key +"() == val) { return; }");
                        file.AddLine(3, "_" + singular + ".SetValue<int>((int)(_" + singular+".GetValue<int>() ^ (1 << " + i +")));");
                        file.AddLine(2, "}");
                        file.AddLine();

                    }
                }
                else if(isAttachedUser)
                {
                    file.AddLine(2, "private "+lunarType+"Range _" + singular + ";");
                    file.AddLine(2, "public " + lunarType + "Range " + UppercaseFirst(singular) + "{");
                    file.AddLine(3, "get { return (" + typeName + ") _" + singular + ".Value; }");
                    file.AddLine(2, "}");
                    onValues.Add("case " + count + ": return " + UppercaseFirst(singular) + ".ToString();");
                }
                else if(isPluralOnOriginal || isDictionary)
                {
                    string idTypeName = "ulong";
                    string conv = string.Empty;
                    LunarDictionaryAttribute lda = null;
                    if (isDictionary)
                    {
                        lda = (LunarDictionaryAttribute)isDictionaryAttr[0];
                        idTypeName = lda.EnumType.FullName.Replace("OniORM.",string.Empty).Replace("+",".");
                        // conv is a cast prefix such as "(Game.Schema.Slot)". It turns node.Key
                        // back into the enum key inside OnChildAdd and OnChildRemove. For a plain
                        // collection it stays empty.
                        conv = '(' + idTypeName + ')';
                    }
                    file.AddLine(2, "public class " + UppercaseFirst(singular) + "Collection: LunarWatcher");
                    file.AddLine(2, "{");
                    file.AddLine(3, "private Dictionary<"+ idTypeName +", " + lunarType + "> _collection;");
                    file.AddLine(3, "public IEnumerable<" + lunarType + "> Items { get { return _collection.Values; } }");
                    file.AddLine(3, "public "+ UppercaseFirst(singular)+ "Collection(LunarNode target) : base(target)");
                    file.AddLine(3, "{");
                    file.AddLine(4,"this._collection = new Dictionary<" + idTypeName + ", " + lunarType + ">();");
                    // The constructor replays the children that already exist through OnChildAdd,
                    // so the dictionary reflects stored nodes before any enum entries are
                    // pre-created below.
                    file.AddLine(4,"foreach (LunarNode child in target.Children)");
                    file.AddLine(4,"{");
                    file.AddLine(5,"OnChildAdd(child);");
                    file.AddLine(4,"}");
                    if (isDictionary)
                    {
                        string dictType = ConvertTypeName(lda.EnumType);
                        string[] enumKeys = Enum.GetNames(lda.EnumType);
                        // Enum members from minValue on get a child pre-created under their numeric
                        // value, the key OnChildAdd casts back to the member, so every dictionary
                        // entry exists after construction.
                        for (int i = lda.minValue; i < enumKeys.Length; i++)
                        {
                            string key = UppercaseFirst(enumKeys[i]);
                            if (primitiveExpressed)
                            {
                                // A node-valued entry stores the child node itself, cast to
                                // lunarType. A wrapped entry, in the else branch, builds its
                                // generated class around the new child.
                                file.AddLine(4, "this._collection["+idTypeName+"." + key+ "] = ("+lunarType+") this.TargetNode.CreateChild((ulong)"+idTypeName+"." + key+");");
                            }
                            else
                            {
                                file.AddLine(4, "this._collection["+idTypeName+"." + key + "] = new " + lunarType + "(this.TargetNode.CreateChild((ulong)" + idTypeName + "." + key + "));");
                            }
                        }
                    }
                    file.AddLine(3, "}");
                    file.AddLine();

                    // A dictionary looks entries up with GetX(enum). A plain collection uses
                    // FindX(ulong), because its keys come from CreateChild.
                    if (isDictionary)
                    {
                        file.AddLine(3, "public " + typeName + " Get" + UppercaseFirst(singular) + "(" + idTypeName + " ID)");
                    }
                    else
                    {
                        file.AddLine(3, "public " + typeName + " Find" + UppercaseFirst(singular) + "(" + idTypeName + " ID)");
                    }
                    file.AddLine(3, "{");
                    // The missing-key check returning null is written only for wrapped types and
                    // blobs. For other node-valued entries the Dictionary indexer is reached
                    // directly, so callers must pass a key that exists.
                    if (primitiveExpressed == false || typeName.Equals("LunarBlob"))
                    {
                        file.AddLine(4, "if (!_collection.ContainsKey(ID)) { return null; }");
                    }
                    if (isDictionary)
                    {
                        // A linked entry returns the watcher attached to the stored node, cast to
                        // the field type. An enum entry is stored as an int and cast back.
                        if (isNode) {
                            file.AddLine(4, "return (" + typeName + ") _collection[ID].Watcher;");
                        } else if (isEnum) {
                            file.AddLine(4, "return (" + typeName + ") _collection[ID].GetValue<int>();");
                        }
                        else if (primitiveExpressed)
                            file.AddLine(4, "return _collection[ID].GetValue<" + typeName + ">();");
                        else
                            file.AddLine(4, "return _collection[ID];");
                    }
                    else if (isEnum)
                    {
                        file.AddLine(4, "return (" + typeName + ") _collection[ID].GetValue<int>();");
                    }
                    else if (primitiveExpressed)
                    {
                        file.AddLine(4, "return _collection[ID].GetValue<" + typeName + ">();");
                    }
                    else if (isNode)
                    {
                        file.AddLine(4, "return (" + typeName + ") _collection[ID].Watcher;");
                    }
                    else
                    {
                        file.AddLine(4, "return _collection[ID];");
                    }
                    file.AddLine(3, "}");
                    file.AddLine();

                    // A setter is written only for node-valued dictionary entries. A wrapped entry
                    // is changed through its own members instead.
                    if (isDictionary && primitiveExpressed)
                    {
                        file.AddLine(3, "public void Set" + UppercaseFirst(singular) + "(" + idTypeName + " ID, " + typeName + " val)");
                        file.AddLine(3, "{");
                        if (isNode) {
                            file.AddLine(4, "_collection[ID] = val.TargetNode;");
                        }
                        else if (isEnum)
                        {
                            file.AddLine(4, "_collection[ID].SetValue<int>((int) val);");
                        }
                        else
                        {
                            file.AddLine(4, "_collection[ID].SetValue<" + typeName + ">(val);");
                        }
                        file.AddLine(3, "}");
                        file.AddLine();
                    }
                    // Create takes one above the largest child key (LunarNode.CreateChild), so a
                    // removed entry's key is never handed out while a higher one is in use.
                    if (isPluralOnOriginal && isEnum == false)
                    {
                        // A node-valued collection's Create returns the raw new LunarNode. A
                        // wrapped collection returns a new wrapper around it. Enum collections get
                        // no Create method.
                        file.AddLine(3, "public " + (primitiveExpressed ? "LunarNode" : typeName) + " Create" + UppercaseFirst(singular) + "()");
                        file.AddLine(3, "{");
                        if (primitiveExpressed)
                        {
                            file.AddLine(4, "return this.TargetNode.CreateChild();");
                        }
                        else
                        {
                            file.AddLine(4, "return new " + typeName + " (this.TargetNode.CreateChild());");
                        }
                        file.AddLine(3, "}");
                        file.AddLine();
                    }

                    // These overrides keep _collection in step with the child nodes. An added node
                    // is stored under its key, cast through conv for a dictionary, and a removed
                    // node's key is dropped.
                    file.AddLine(3, "public override void OnChildAdd(LunarNode node)");
                    file.AddLine(3, "{");
                    if (primitiveExpressed)
                    {
                        file.AddLine(5, "_collection["+conv+"node.Key] = (" + lunarType + ")node;");
                    }
                    else
                    {
                        file.AddLine(5, "_collection[" + conv + "node.Key] = new " + lunarType + "(node);");
                    }
                    file.AddLine(3, "}");
                    file.AddLine(3, "public override void OnChildRemove(LunarNode node)");
                    file.AddLine(3, "{");
                    file.AddLine(5, "_collection.Remove(" + conv + "node.Key);");
                    file.AddLine(3, "}");

                    file.AddLine();
                    file.AddLine(3, "public override string GetLabelForNode(LunarNode node)");
                    file.AddLine(3, "{");
                    // The generated label is the singular name with the child key in brackets. For
                    // example, field "items" with key 3 gives "item[3]".
                    file.AddLine(4, "return \"" + singular + "[\" + node.Key + \"]\";");
                    file.AddLine(3, "}");

                    file.AddLine(2, "}");
                    file.AddLine();
                    // The backing field _items, named from the plural, is filled either in the
                    // generated constructor from the field's key or later by the class-level
                    // OnChildAdd case when that child node arrives.
                    file.AddLine(2, "private " + UppercaseFirst(singular) + "Collection _" + plural + ";");
                    file.AddLine(2, "public " + UppercaseFirst(singular) + "Collection " + UppercaseFirst(plural));
                    file.AddLine(2, "{");
                    file.AddLine(3, "get {return this._" + plural + ";}");
                    file.AddLine(2, "}");
                    file.AddLine();

                    // One property is written per enum member from minValue on, named from the
                    // member and the singular. For example, singular "item" and member Head give
                    // HeadItem, which calls _items.GetItem(Slot.Head).
                    if (isDictionary)
                    {
                        string dictType = ConvertTypeName(lda.EnumType);
                        string[] enumKeys = Enum.GetNames(lda.EnumType);
                        for (int i = lda.minValue; i < enumKeys.Length; i++)
                        {
                            string key = UppercaseFirst(enumKeys[i]);
                            file.AddLine(2, "public " + typeName + " " + key + UppercaseFirst(singular));
                            file.AddLine(2, "{");
                            file.AddLine(3, "get {");
                            file.AddLine(4, "return (" + typeName + ") _" + plural + ".Get" + UppercaseFirst(singular) + "(" + dictType + "." + key+");");
                            file.AddLine(3, "}");
                            file.AddLine();
                            // The set accessor mirrors SetX, which exists only for node-valued
                            // entries. Wrapped entries get a get-only property.
                            if (primitiveExpressed)
                            {
                                file.AddLine(3, "set {");
                                file.AddLine(4, "_" + plural+".Set" + UppercaseFirst(singular) + "(" + dictType + "." + key + ", value);");
                                file.AddLine(3, "}");
                            }
                            file.AddLine(2, "}");
                            file.AddLine();
                        }
                        createMethods.Add("this._" + plural + " = new " + UppercaseFirst(singular) + "Collection(target.CreateChild(" + count + "));");
                    }
                    else
                    {
                        createMethods.Add("this._" + plural + " = new " + UppercaseFirst(singular) + "Collection(target.CreateChild(" + count + "));");
                    }
                    
                }
                else {

                    file.AddLine(2, "private "+lunarType+" _" + singular + ";");
                    file.AddLine(2, "public " + typeName + " " + UppercaseFirst(singular) + " {");

                    if (isEnum)
                    {
                        file.AddLine(3, "get { return (" + typeName + ") _" + singular + ".GetValue<int>(); }");
                        file.AddLine(3, "set { _" + singular + ".SetValue<int>((int)value); }");
                        onValues.Add("case " + count + ": return " + UppercaseFirst(singular) + ".ToString();");
                    }
                    else if (isNode)
                    {
                        file.AddLine(3, "get { return (" + typeName + ") _" + singular + ".GetValue<" + lunarType + ">().Watcher; }");
                        file.AddLine(3, "set { _" + singular + ".SetValue<" + lunarType + ">(value.TargetNode); }");
                    }
                    else if (primitiveExpressed)
                    {
                        file.AddLine(3, "get { return _" + singular + ".GetValue<" + typeName + ">(); }");
                        file.AddLine(3, "set { _" + singular + ".SetValue<" + typeName + ">(value); }");
                    }
                    else
                    {
                        file.AddLine(3, "get { return _" + singular + "; }");
                    }
                    file.AddLine(2, "}");
                    // A nullable field has no line in the constructor, so its child node does not
                    // exist until AddX creates it under the field's key. RemoveX hides the node
                    // and clears the backing member, so the property must not be read after
                    // removal.
                    if (isNullable)
                    {
                        file.AddLine();
                        file.AddLine(2, "public " + typeName + " Add" + UppercaseFirst(singular) + "()");
                        file.AddLine(2, "{");
                        if (primitiveExpressed)
                        {
                            file.AddLine(3, "this._" + singular + " = this.TargetNode.CreateChild(" + count + ");");
                            file.AddLine(3, "this._" + singular + ".Show();");
                            file.AddLine(3, "return this." + UppercaseFirst(singular) + ";");
                        }
                        else
                        {
                            file.AddLine(3, "LunarNode node = this.TargetNode.CreateChild(" + count + ");");
                            file.AddLine(3, "return new " + lunarType + "(node);");
                        }
                        file.AddLine(2, "}");
                        file.AddLine();
                        file.AddLine(2, "public void Remove" + UppercaseFirst(singular) + "()");
                        file.AddLine(2, "{");
                        if (primitiveExpressed)
                        {
                            file.AddLine(3, "this._" + singular + ".Hide();");
                            file.AddLine(3, "this._" + singular + " = null;");
                        }
                        else
                        {
                            file.AddLine(3, "this._" + singular + ".TargetNode.Hide();");
                            file.AddLine(3, "this._" + singular + " = null;");
                        }
                        file.AddLine(2, "}");
                    }
                }
                
                // Collections are rebuilt from their container node. Single fields are rebuilt
                // from their own node, either stored raw or wrapped. Each case is keyed by count,
                // the same key the constructor passes to CreateChild.
                if (isPluralOnOriginal || isDictionary)
                {
                    onChildAdds.Add("case " + count + ": this._" + plural + " = new " + UppercaseFirst(singular) + "Collection(node);  break;");
                }
                else
                {
                    if (primitiveExpressed)
                    {
                        onChildAdds.Add("case " + count + ": this._" + singular + " = node;  break;");
                        if (!isNullable) 
                        {
                            createMethods.Add("this._" + singular + " =  target.CreateChild(" + count + ");");
                        }
                    }
                    else
                    {
                        onChildAdds.Add("case " + count + ": this._" + singular + " = new " + lunarType + "(node);  break;");
                        if (!isNullable)
                        {
                            createMethods.Add("this._" + singular + " = new " + lunarType + "(target.CreateChild(" + count + "));");
                        }
                    }
                }
                // Every '$' in a default is replaced by the property name. For example, "$ = 10;"
                // on field "score" becomes "Score = 10;".
                if(defaultValues !=null)
                {
                    onDefaults.Add(defaultValues.Replace("$",UppercaseFirst(singular)));
                }
                file.AddLine();
                if (isPluralOnOriginal || isDictionary)
                {
                    // Labels are lower-cased field names, plural for collections. GetKeyForLabel
                    // below maps the same label back to the key.
                    onKeyFetches.Add("case " + count + ": return \"" + plural.ToLower() + "\";");
                }
                else
                {
                    onKeyFetches.Add("case " + count + ": return \"" + singular.ToLower() + "\";");
                }
                // This is the inverse of GetLabelForNode. For example, field 1 named "items" gives
                // case "items": return 1, so both switches must use the same lower-cased label.
                onLabels.Add("case \"" + (isPluralOnOriginal || isDictionary ? plural : singular).ToLower() + "\": return " + count + ";");
            }

            if (onKeyFetches.Count > 0)
            {
                file.AddLine();
                file.AddLine(2, "public override string GetLabelForNode(LunarNode node)");
                file.AddLine(2, "{");
                file.AddLine(3, "switch (node.Key) {");
                foreach (string switchLine in onKeyFetches)
                {
                    file.AddLine(4, switchLine);
                }
                // Keys that no field uses fall back to LunarWatcher's own labelling.
                file.AddLine(4, "default: return base.GetLabelForNode(node);");
                file.AddLine(3, "}");
                file.AddLine(2, "}");
            }

            if (onLabels.Count > 0)
            {
                file.AddLine();
                file.AddLine(2, "public override ulong GetKeyForLabel(string label)");
                file.AddLine(2, "{");
                file.AddLine(3, "switch (label) {");
                foreach (string switchLine in onLabels)
                {
                    file.AddLine(4, switchLine);
                }
                file.AddLine(4, "default: return 0;");
                file.AddLine(3, "}");
                file.AddLine(2, "}");
            }
            if (onValues.Count > 0)
            {
                file.AddLine();
                file.AddLine(2, "public override string GetValueForNode(LunarNode node)");
                file.AddLine(2, "{");
                file.AddLine(3, "switch (node.Key) {");
                foreach (string switchLine in onValues)
                {
                    file.AddLine(4, switchLine);
                }
                file.AddLine(4, "default: return base.GetValueForNode(node);");
                file.AddLine(3, "}");
                file.AddLine(2, "}");
            }
            // The generated OnChildAdd switch has no default, so child nodes with keys that no
            // field uses are ignored.
            if (onChildAdds.Count > 0)
            {
                file.AddLine();
                file.AddLine(2, "public override void OnChildAdd(LunarNode node)");
                file.AddLine(2, "{");
                file.AddLine(3, "switch (node.Key) {");
                foreach (string switchLine in onChildAdds)
                {
                    file.AddLine(4, switchLine);
                }
                file.AddLine(3, "}");
                file.AddLine(2, "}");
            }

            if (onChildRemoves.Count > 0)
            {
                file.AddLine();
                file.AddLine(2, "public override void OnChildRemove(LunarNode node)");
                file.AddLine(2, "{");
                file.AddLine(3, "switch (node.Key) {");
                foreach (string switchLine in onChildRemoves)
                {
                    file.AddLine(4, switchLine);
                }
                file.AddLine(3, "}");
                file.AddLine(2, "}");
            }

            file.AddLine();
            // The constructor first creates the child node of every non-nullable field and only
            // then runs the defaults. The defaults go through the generated properties, so those
            // nodes must already exist.
            file.AddLine(2,"public " + type.Name+"(LunarNode target): base(target)");
            file.AddLine(2, "{");
            foreach (string createLine in createMethods)
            {
                file.AddLine(3, createLine);
            }

            foreach(string default_ in onDefaults)
            {
                file.AddLine(3, default_);
            }
            file.AddLine(2, "}");

            file.AddLine(1, "}");
            
            file.Generate(outputPath);
        }

        /// <summary>
        /// Only classes whose namespace equals "&lt;project&gt;.Schema" exactly are exported.
        /// Classes in deeper namespaces such as "&lt;project&gt;.Schema.Sub" are skipped. Returns
        /// false when nothing was generated, for example when the project name does not match the
        /// assembly's namespaces.
        /// </summary>
        public static bool GenerateClasses(string projectName, string outputPath, Assembly assembly)
        {
            Type[] types = assembly.GetTypes();
            int generated = 0;
            string correctNamespace = projectName + ".Schema";
            foreach (Type type in types)
            {
                if(type.IsClass == false)
                {
                    continue;
                }
                if(type.Namespace == null || type.Namespace.Equals(correctNamespace) == false)
                {
                    continue;
                }
                ExportClass(projectName, outputPath, type);
                generated++;

            }
            return generated > 0;
        }
    }
}
