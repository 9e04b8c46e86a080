using Grasshopper.Kernel;
using SheetsConnect.Forms;

namespace SheetsConnect
{
    /// <summary>
    /// A component with a button under it. IsTriggered is true only for the one solve that a press
    /// starts, so a component that calls out does so once per press and not on every recompute.
    /// </summary>
    public abstract class ButtonComponent : GH_Component
    {
        protected ButtonComponent(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory)
        {
        }

        public virtual string ButtonLabel => "Run";

        public bool IsTriggered { get; private set; }

        public override void CreateAttributes()
        {
            m_attributes = new ButtonComponentAttributes(this);
        }

        /// <summary>Runs one solution with the trigger set.</summary>
        internal void Press()
        {
            IsTriggered = true;
            try
            {
                ExpireSolution(true);
            }
            finally
            {
                IsTriggered = false;
            }
        }
    }
}
