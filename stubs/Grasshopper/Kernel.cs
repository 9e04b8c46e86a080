// Stand-in for the host program (Grasshopper's kernel): only the members the plug-in and the host
// example call. A component registers its parameters when constructed and solves once per
// ExpireSolution(true), the way the canvas drives it; there is no document, canvas or wiring.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
    public enum GH_ParamAccess { item, list, tree }

    public enum GH_RuntimeMessageLevel { Blank, Remark, Warning, Error }

    /// <summary>What the host reads first when it loads a plug-in assembly.</summary>
    public abstract class GH_AssemblyInfo
    {
        public virtual string Name => "";
        public virtual string Description => "";
        public virtual string AuthorName => "";
        public virtual Bitmap Icon => null;
        public virtual Guid Id => Guid.Empty;
    }

    /// <summary>Anything that sits on the canvas and shows on the toolbar.</summary>
    public abstract class GH_DocumentObject
    {
        protected GH_DocumentObject() { }

        protected GH_DocumentObject(string name, string nickname, string description, string category, string subCategory)
        {
            Name = name;
            NickName = nickname;
            Description = description;
            Category = category;
            SubCategory = subCategory;
        }

        public string Name { get; set; }
        public string NickName { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public string SubCategory { get; set; }
        public abstract Guid ComponentGuid { get; }
        protected virtual Bitmap Icon => null;

        /// <summary>The toolbar's icon.</summary>
        public Bitmap Icon_24x24 => Icon;
    }

    public class GH_ComponentParamServer
    {
        public List<GH_Param> Input { get; } = new List<GH_Param>();
        public List<GH_Param> Output { get; } = new List<GH_Param>();
    }

    public abstract class GH_Component : GH_DocumentObject
    {
        private readonly Dictionary<GH_RuntimeMessageLevel, List<string>> _messages =
            new Dictionary<GH_RuntimeMessageLevel, List<string>>();
        protected GH_ComponentAttributes m_attributes;

        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory)
        {
            RegisterInputParams(new GH_InputParamManager(Params.Input));
            RegisterOutputParams(new GH_OutputParamManager(Params.Output));
        }

        public GH_ComponentParamServer Params { get; } = new GH_ComponentParamServer();

        public GH_ComponentAttributes Attributes
        {
            get
            {
                if (m_attributes == null) CreateAttributes();
                return m_attributes;
            }
        }

        public virtual void CreateAttributes()
        {
            m_attributes = new GH_ComponentAttributes(this);
        }

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);
        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);
        protected abstract void SolveInstance(IGH_DataAccess DA);

        public void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text)
        {
            if (!_messages.ContainsKey(level)) _messages[level] = new List<string>();
            _messages[level].Add(text);
        }

        public IList<string> RuntimeMessages(GH_RuntimeMessageLevel level)
        {
            return _messages.TryGetValue(level, out var list) ? list : new List<string>();
        }

        /// <summary>
        /// Drops the outputs and messages; with recompute, collects the inputs and solves once.
        /// A required input without data is reported and the solve does not run.
        /// </summary>
        public void ExpireSolution(bool recompute)
        {
            _messages.Clear();
            foreach (var output in Params.Output) output.VolatileData.Clear();
            if (!recompute) return;

            bool collected = true;
            foreach (var input in Params.Input)
            {
                if (input.Optional || !input.CollectedData.IsEmpty) continue;
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Input parameter " + input.NickName + " failed to collect data");
                collected = false;
            }
            // Runs SolveInstance at once, and only once per call, whatever access the inputs have.
            // Grasshopper calls SolveInstance once per iteration when item-access inputs hold
            // several items, so each call there sees one item at a time.
            if (collected) SolveInstance(new GH_DataAccess(this));
        }
    }

    public abstract class GH_ParamManager
    {
        private readonly List<GH_Param> _params;

        protected GH_ParamManager(List<GH_Param> parameters) { _params = parameters; }

        public GH_Param this[int index] => _params[index];

        protected int Add(string name, string nickname, string description, GH_ParamAccess access, Type type, IEnumerable defaults)
        {
            var param = new GH_Param(name, nickname, description, access, type);
            if (defaults != null)
                foreach (object item in defaults) param.PersistentData.Append(GH_Goo.Wrap(item), new GH_Path(0));
            _params.Add(param);
            return _params.Count - 1;
        }
    }

    public class GH_InputParamManager : GH_ParamManager
    {
        internal GH_InputParamManager(List<GH_Param> parameters) : base(parameters) { }

        public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access)
            => Add(name, nickname, description, access, typeof(GH_String), null);
        public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access, string defaultValue)
            => Add(name, nickname, description, access, typeof(GH_String), new[] { defaultValue });
        public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access, IEnumerable<string> defaultValues)
            => Add(name, nickname, description, access, typeof(GH_String), defaultValues);
        public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access)
            => Add(name, nickname, description, access, typeof(GH_Integer), null);
        public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access, int defaultValue)
            => Add(name, nickname, description, access, typeof(GH_Integer), new[] { defaultValue });
        public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access, IEnumerable<int> defaultValues)
            => Add(name, nickname, description, access, typeof(GH_Integer), defaultValues);
        public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access)
            => Add(name, nickname, description, access, typeof(GH_Boolean), null);
        public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access, bool defaultValue)
            => Add(name, nickname, description, access, typeof(GH_Boolean), new[] { defaultValue });
        public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access, IEnumerable<bool> defaultValues)
            => Add(name, nickname, description, access, typeof(GH_Boolean), defaultValues);
        public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access)
            => Add(name, nickname, description, access, typeof(IGH_Goo), null);
    }

    public class GH_OutputParamManager : GH_ParamManager
    {
        internal GH_OutputParamManager(List<GH_Param> parameters) : base(parameters) { }

        public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access)
            => Add(name, nickname, description, access, typeof(GH_String), null);
        public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access)
            => Add(name, nickname, description, access, typeof(GH_Integer), null);
        public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access)
            => Add(name, nickname, description, access, typeof(GH_Boolean), null);
    }

    public interface IGH_DataAccess
    {
        bool GetData<T>(int index, ref T destination);
        bool GetData<T>(string name, ref T destination);
        bool GetDataList<T>(int index, List<T> list);
        bool GetDataList<T>(string name, List<T> list);
        bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo;
        bool SetData(int index, object data);
        bool SetData(string name, object data);
        bool SetDataList(int index, IEnumerable data);
        bool SetDataList(string name, IEnumerable data);
        bool SetDataTree(int index, IGH_Structure tree);
    }

    /// <summary>One solve's view of the inputs and outputs: every item of an input at once.</summary>
    internal class GH_DataAccess : IGH_DataAccess
    {
        private readonly GH_Component _owner;

        public GH_DataAccess(GH_Component owner) { _owner = owner; }

        private static int IndexOf(List<GH_Param> parameters, string name)
        {
            int index = parameters.FindIndex(p => p.Name == name);
            return index >= 0 ? index : parameters.FindIndex(p => p.NickName == name);
        }

        private bool TryCast<T>(IGH_Goo goo, out T value)
        {
            value = default(T);
            // Only a value already of type T, or the value that ScriptVariable gives, is accepted
            // here. Grasshopper also tries its conversions, such as a number to an integer or text
            // to a number, before it reports that a conversion failed.
            if (goo is T direct) { value = direct; return true; }
            if (goo?.ScriptVariable() is T inner) { value = inner; return true; }
            _owner.AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                "Data conversion failed from " + (goo?.TypeName ?? "null") + " to " + typeof(T).Name);
            return false;
        }

        public bool GetData<T>(int index, ref T destination)
        {
            // Gives the first item of all the collected data, so when an input holds several items
            // every read sees that same first one. In Grasshopper an item-access read gives the
            // item of the current iteration.
            var item = _owner.Params.Input[index].CollectedData.AllData().FirstOrDefault();
            if (item == null || !TryCast(item, out T value)) return false;
            destination = value;
            return true;
        }

        public bool GetData<T>(string name, ref T destination)
            => GetData(IndexOf(_owner.Params.Input, name), ref destination);

        public bool GetDataList<T>(int index, List<T> list)
        {
            bool any = false;
            foreach (var item in _owner.Params.Input[index].CollectedData.AllData())
                if (TryCast(item, out T value)) { list.Add(value); any = true; }
            return any;
        }

        public bool GetDataList<T>(string name, List<T> list)
            => GetDataList(IndexOf(_owner.Params.Input, name), list);

        public bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo
        {
            var data = _owner.Params.Input[index].CollectedData;
            tree = new GH_Structure<T>();
            foreach (var path in data.Paths)
                foreach (var item in data.get_Branch(path))
                    tree.Append(item is T t ? t : default(T), path);
            return true;
        }

        private bool Set(int index, IEnumerable items)
        {
            var output = _owner.Params.Output[index].VolatileData;
            output.Clear();
            foreach (object item in items) output.Append(GH_Goo.Wrap(item), new GH_Path(0));
            return true;
        }

        public bool SetData(int index, object data) => Set(index, new[] { data });
        public bool SetData(string name, object data) => SetData(IndexOf(_owner.Params.Output, name), data);
        public bool SetDataList(int index, IEnumerable data) => Set(index, data);
        public bool SetDataList(string name, IEnumerable data) => SetDataList(IndexOf(_owner.Params.Output, name), data);

        public bool SetDataTree(int index, IGH_Structure tree)
        {
            var output = _owner.Params.Output[index].VolatileData;
            output.Clear();
            foreach (var path in tree.Paths)
                foreach (object item in tree.get_Branch(path)) output.Append(GH_Goo.Wrap(item), path);
            return true;
        }
    }
}

namespace Grasshopper.Kernel.Parameters
{
    /// <summary>An input or output of a component. Data fed in counts as one wire.</summary>
    public class GH_Param
    {
        public GH_Param(string name, string nickname, string description, GH_ParamAccess access, Type type)
        {
            Name = name;
            NickName = nickname;
            Description = description;
            Access = access;
            Type = type;
        }

        public string Name { get; }
        public string NickName { get; }
        public string Description { get; }
        public GH_ParamAccess Access { get; }
        /// <summary>The kind of data: GH_String, GH_Integer, GH_Boolean, or IGH_Goo for any.</summary>
        public Type Type { get; }
        public bool Optional { get; set; }
        public int SourceCount { get; private set; }
        public GH_Structure<IGH_Goo> PersistentData { get; } = new GH_Structure<IGH_Goo>();
        public GH_Structure<IGH_Goo> VolatileData { get; } = new GH_Structure<IGH_Goo>();

        /// <summary>What a solve reads: the data fed in, else the defaults.</summary>
        internal GH_Structure<IGH_Goo> CollectedData => VolatileData.IsEmpty ? PersistentData : VolatileData;

        public void AddVolatileData(GH_Path path, object data)
        {
            VolatileData.Append(GH_Goo.Wrap(data), path);
            // SourceCount becomes 1 here once data is fed in. In Grasshopper it counts the wired
            // sources, and adding volatile data leaves it as it was.
            SourceCount = 1;
        }
    }
}
