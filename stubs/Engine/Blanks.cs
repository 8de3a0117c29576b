// Stand-in for the scene and prefab content that is not here: blank placeholders for inspector fields, blank
// objects that grow what the code looks up on them, and Instantiate's deep copy of an object tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine
{
    internal static class Blanks
    {
        const int MaxDepth = 3;
        const int ArraySize = 10;
        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Assembly engine = typeof(Object).Assembly;
        static readonly Dictionary<string, Type> typesByName = new Dictionary<string, Type>();
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        static bool Serialized(FieldInfo f) => !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !NonSerialized(f)
            && f.IsPublic;

        static bool NonSerialized(FieldInfo f) => f.IsDefined(typeof(NonSerializedAttribute), false);

        static bool IsEngineObject(Type t) => typeof(Object).IsAssignableFrom(t);

        // The inspector fields of the game's own classes (fields of engine classes are not filled).
        static FieldInfo[] InspectorFields(Type type)
        {
            if (!fieldCache.TryGetValue(type, out FieldInfo[] fields))
            {
                var list = new List<FieldInfo>();
                for (Type t = type; t is not null && t.Assembly != engine; t = t.BaseType)
                {
                    list.AddRange(t.GetFields(Declared).Where(f => Serialized(f) && !f.IsDefined(typeof(HideInInspector))));
                }
                fieldCache[type] = fields = list.ToArray();
            }
            return fields;
        }

        /// <summary>
        /// Gives each unset reference field of a game script a blank object. An array of them that
        /// is null or empty becomes ten entries, and its null entries get blanks. This stops once
        /// depth reaches 3; in Unity an unassigned field stays null.
        /// </summary>
        internal static void Fill(Component c, int depth)
        {
            if (depth >= MaxDepth)
            {
                return;
            }
            foreach (FieldInfo f in InspectorFields(c.GetType()))
            {
                Type ft = f.FieldType;
                if (ft.IsArray && ft.GetArrayRank() == 1 && IsEngineObject(ft.GetElementType()))
                {
                    var array = (Array)f.GetValue(c);
                    if (array is null || array.Length == 0)
                    {
                        array = Array.CreateInstance(ft.GetElementType(), ArraySize);
                        f.SetValue(c, array);
                    }
                    for (int i = 0; i < array.Length; i++)
                    {
                        if (array.GetValue(i) is null)
                        {
                            array.SetValue(Make(Slot(c.go, ft.GetElementType(), f.Name + "_" + i), ft.GetElementType(), f.Name + "_" + i, depth), i);
                        }
                    }
                }
                else if (IsEngineObject(ft) && f.GetValue(c) is null)
                {
                    f.SetValue(c, Make(c.go, ft, f.Name, depth));
                }
            }
        }

        // An image of a list sits on an object of its own (the list's button or cell), as in a prefab.
        static GameObject Slot(GameObject owner, Type type, string name)
            => type == typeof(Image) ? new GameObject(name, owner.m_transform, true) : owner;

        static Object Make(GameObject owner, Type type, string name, int depth)
        {
            if (type == typeof(GameObject))
            {
                return new GameObject(name, owner.m_transform, true);
            }
            Type concrete = Concrete(type);
            if (concrete is null)
            {
                return null;
            }
            if (typeof(Component).IsAssignableFrom(concrete))
            {
                return EngineHost.AddComponent(new GameObject(name, owner.m_transform, true), concrete, depth + 1);
            }
            return NewAsset(concrete, name);
        }

        static Type Concrete(Type type)
        {
            if (type == typeof(Graphic))
            {
                return typeof(Image);
            }
            if (type == typeof(Selectable))
            {
                return typeof(Button);
            }
            if (type == typeof(Texture))
            {
                return typeof(Texture2D);
            }
            bool bare = type == typeof(Object) || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour);
            return bare || type.IsAbstract || type.IsInterface ? null : type;
        }

        internal static Object NewAsset(Type type, string name)
        {
            if (!IsEngineObject(type) || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject) || Concrete(type) is null)
            {
                return null;
            }
            Object o;
            try
            {
                o = (Object)Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                o = (Object)RuntimeHelpers.GetUninitializedObject(type);
            }
            o.name = name;
            return o;
        }

        // GetComponent on a blank object: add what was asked for, as the missing prefab would have held it.
        internal static Component Provide(GameObject go, Type type)
        {
            // GetComponent here adds the missing component and returns it, whereas Unity returns
            // null when the object lacks one.
            Type concrete = typeof(Component).IsAssignableFrom(type) ? Concrete(type) : null;
            return concrete is null ? null : EngineHost.AddComponent(go, concrete, 0);
        }

        // A prefab's child named after one of the game's scripts holds that script.
        internal static void AddScriptNamed(GameObject go)
        {
            // An object whose name matches a game script class gets that script added; Unity does
            // nothing of the kind.
            Type type = TypeByName(go.name);
            if (type is not null && type.Assembly != engine && !type.IsAbstract)
            {
                EngineHost.AddComponent(go, type, 0);
            }
        }

        internal static Type TypeByName(string name)
        {
            if (typesByName.TryGetValue(name, out Type found))
            {
                return found;
            }
            string engineName = engine.GetName().Name;
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm != engine && !asm.GetReferencedAssemblies().Any(a => a.Name == engineName))
                {
                    continue;
                }
                Type[] types;
                try
                {
                    types = asm.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t is not null).ToArray();
                }
                found = types.FirstOrDefault(t => typeof(Component).IsAssignableFrom(t) && (t.Name == name || t.FullName == name));
                if (found is not null)
                {
                    return typesByName[name] = found;
                }
            }
            return null;
        }

        // ---- Instantiate ----

        internal static Object Instantiate(Object original)
        {
            if (!Object.Alive(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.go;
            if (source is null)
            {
                return original.CloneAsset();
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(source, null, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.ToArray())
            {
                if (pair.Key is Component c && c is not Transform)
                {
                    CopyFields(c, (Component)pair.Value, map);
                }
            }
            EngineHost.Refresh(copy);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var dst = new GameObject(src.name, parent, src.blank) { tag = src.tag, layer = src.layer, m_active = src.m_active };
            Transform from = src.m_transform, to = dst.m_transform;
            to.localPosition = from.localPosition;
            to.localScale = from.localScale;
            to.localEulerAngles = from.localEulerAngles;
            to.localRotation = from.localRotation;
            if (from is RectTransform rf && to is RectTransform rt)
            {
                rt.sizeDelta = rf.sizeDelta;
                rt.pivot = rf.pivot;
            }
            map[src] = dst;
            map[from] = to;
            foreach (Component c in src.components.Where(c => c is not Transform))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = dst;
                dst.components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in from.children.ToArray())
            {
                CopyTree(child.go, to, map);
            }
            return dst;
        }

        // Unity copies the serialized fields (the public ones); the rest keep their initial values.
        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src is Behaviour b)
            {
                ((Behaviour)dst).m_enabled = b.m_enabled;
            }
            for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engineType = t.Assembly == engine;
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    // Only public fields of game classes are copied; private fields marked
                    // SerializeField, which Unity copies, keep their initial values here.
                    if (f.IsLiteral || f.IsInitOnly || NonSerialized(f) || (!engineType && !Serialized(f)))
                    {
                        continue;
                    }
                    f.SetValue(dst, CopyValue(f.GetValue(src), map));
                }
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case UnityEventBase e:
                    // A fresh empty event: listeners set in the inspector are dropped, unlike
                    // Unity, which copies persistent listeners.
                    return Activator.CreateInstance(e.GetType(), true);
                case Array a when a.Rank == 1:
                    var array = (Array)a.Clone();
                    for (int i = 0; i < array.Length && !a.GetType().GetElementType().IsPrimitive; i++)
                    {
                        array.SetValue(CopyValue(a.GetValue(i), map), i);
                    }
                    return array;
                case IList l when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var list = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in l)
                    {
                        list.Add(CopyValue(item, map));
                    }
                    return list;
                default:
                    // Instances of plain serializable classes are shared with the original here;
                    // Unity gives the clone its own copies.
                    return value;
            }
        }
    }
}
