// Stand-in for the host program (Grasshopper's data types and trees): only the members the
// plug-in and the host example call.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Types
{
    public interface IGH_Goo
    {
        string TypeName { get; }
        object ScriptVariable();
    }

    public abstract class GH_Goo<T> : IGH_Goo
    {
        protected GH_Goo(T value) { Value = value; }

        public T Value { get; set; }
        public abstract string TypeName { get; }
        public object ScriptVariable() => Value;
        public override string ToString() => Value?.ToString() ?? "";
    }

    public class GH_String : GH_Goo<string>
    {
        public GH_String(string value) : base(value) { }
        public override string TypeName => "Text";
    }

    public class GH_Integer : GH_Goo<int>
    {
        public GH_Integer(int value) : base(value) { }
        public override string TypeName => "Integer";
    }

    public class GH_Boolean : GH_Goo<bool>
    {
        public GH_Boolean(bool value) : base(value) { }
        public override string TypeName => "Boolean";
        public override string ToString() => Value ? "True" : "False";
    }

    public class GH_ObjectWrapper : GH_Goo<object>
    {
        public GH_ObjectWrapper(object value) : base(value) { }
        public override string TypeName => "Generic Data";
    }

    internal static class GH_Goo
    {
        /// <summary>Plain values become the matching goo; goo and null pass as they are.</summary>
        public static IGH_Goo Wrap(object data)
        {
            switch (data)
            {
                case null: return null;
                case IGH_Goo goo: return goo;
                case string s: return new GH_String(s);
                case int i: return new GH_Integer(i);
                case bool b: return new GH_Boolean(b);
                default: return new GH_ObjectWrapper(data);
            }
        }
    }
}

namespace Grasshopper.Kernel.Data
{
    public class GH_Path
    {
        private readonly int[] _indices;

        public GH_Path(params int[] indices) { _indices = indices; }

        public override bool Equals(object obj) => obj is GH_Path other && _indices.SequenceEqual(other._indices);
        public override int GetHashCode() => _indices.Aggregate(17, (h, i) => h * 31 + i);
        public override string ToString() => "{" + string.Join(";", _indices) + "}";
    }

    public interface IGH_Structure
    {
        IList<GH_Path> Paths { get; }
        IList get_Branch(GH_Path path);
    }

    /// <summary>A data tree: branches of items, each under a path, in the order first added.</summary>
    public class GH_Structure<T> : IGH_Structure where T : IGH_Goo
    {
        /// <summary>
        /// In this stub, paths keep the order in which they were first appended. Grasshopper's own
        /// data tree keeps its paths sorted, so its branches can list in a different order.
        /// </summary>
        private readonly List<GH_Path> _paths = new List<GH_Path>();
        private readonly Dictionary<GH_Path, List<T>> _branches = new Dictionary<GH_Path, List<T>>();

        public IList<GH_Path> Paths => _paths;
        public bool IsEmpty => _branches.Values.All(b => b.Count == 0);

        public List<T> get_Branch(GH_Path path) => _branches.TryGetValue(path, out var branch) ? branch : null;
        IList IGH_Structure.get_Branch(GH_Path path) => get_Branch(path);

        public void Append(T data, GH_Path path)
        {
            if (!_branches.ContainsKey(path))
            {
                _paths.Add(path);
                _branches[path] = new List<T>();
            }
            _branches[path].Add(data);
        }

        public IEnumerable<T> AllData() => _paths.SelectMany(p => _branches[p]);

        public void Clear()
        {
            _paths.Clear();
            _branches.Clear();
        }
    }
}
