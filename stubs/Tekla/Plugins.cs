// Stand-in for Tekla Structures' Open API namespace Tekla.Structures.Plugins (plug-in base class, input, attributes).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Tekla.Structures.Plugins
{
    public abstract class PluginBase
    {
        public enum InputObjectDependency { NOT_DEPENDENT }

        public abstract List<InputDefinition> DefineInput();
        public abstract bool Run(List<InputDefinition> Input);
    }

    public class InputDefinition
    {
        private readonly object input;

        public InputDefinition(ArrayList identifiers) { input = identifiers; }
        public InputDefinition(Identifier identifier) { input = identifier; }

        public object GetInput() { return input; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class PluginAttribute : Attribute
    {
        public PluginAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class PluginUserInterfaceAttribute : Attribute
    {
        public PluginUserInterfaceAttribute(string description) { Description = description; }
        public string Description { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class InputObjectDependencyAttribute : Attribute
    {
        /// <summary>
        /// The dependency type passed in is ignored and not kept in this stub, unlike Tekla's
        /// attribute, which stores it and exposes it as Type.
        /// </summary>
        public InputObjectDependencyAttribute(PluginBase.InputObjectDependency type) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class StructuresFieldAttribute : Attribute
    {
        public StructuresFieldAttribute(string attributeName) { AttributeName = attributeName; }
        public string AttributeName { get; }
    }
}
