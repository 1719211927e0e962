/*
 * Builds one TransitionDefinition at construction for each name that TransitionNames returns, in
 * that order. Each name is paired with the TransitionTypes value that TransitionNames maps it to.
 */
using System.Collections.Generic;
using Ralvanex.Products.Fdse.Properties;

namespace Ralvanex.Products.Fdse.Transition
{
    public class TransitionList : List<TransitionDefinition>
    {
        public TransitionList()
            : base()
        {
            foreach (string name in TransitionNames.GetAllNames())
            {
                this.Add(new TransitionDefinition(TransitionNames.GetTransitionType(name), name));
            }
        }
    }

    public class TransitionDefinition
    {
        public TransitionTypes TransitionType { get; set; }
        public string Name { get; set; }

        public TransitionDefinition(TransitionTypes type, string name)
        {
            this.TransitionType = type;
            this.Name = name;
        }
    }
}
