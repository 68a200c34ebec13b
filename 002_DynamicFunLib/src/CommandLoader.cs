/*
 * Finds command plugins through MEF and groups them by the storage type they serve. The
 * constructor builds a catalog of the assemblies in the current working directory that match a
 * file-name filter. It composes this instance so that the import is filled. Later, `Commands`
 * turns that import into a lookup keyed by each export's "Command" metadata.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.ComponentModel.Composition;

namespace DynamicFun.Lib
{
    public interface IDynamicStorageCommand
    {
        bool Execute(DynamicStorageObject caller, object partner, object[] args, out object result);
    }
    public class CommandLoader
    {
        private Type _compatibleType;

        /// <summary>
        /// Filled by `ComposeParts` in the constructor with every `IDynamicStorageCommand` export,
        /// each with its metadata dictionary.
        /// </summary>
        [ImportMany]
        Lazy<IDynamicStorageCommand, IDictionary<string, object>>[] loadedCommands
        {
            get;
            set;
        }

        public CommandLoader(Type type, string filter)
        {
            var catalog = new DirectoryCatalog(System.Environment.CurrentDirectory, filter);
            var container = new CompositionContainer(catalog);
            // `_compatibleType` is set after composition; that is enough, because only the
            // `Commands` getter reads it.
            container.ComposeParts(this);

            _compatibleType = type;
        }

        public Dictionary<object, IDynamicStorageCommand> Commands
        {
            get
            {
                // Each read builds a new dictionary from the imports, so callers should cache the
                // result rather than read it repeatedly.
                Dictionary<object, IDynamicStorageCommand> ret = new Dictionary<object, IDynamicStorageCommand>();
                if (loadedCommands != null)
                {
                    foreach (var cmd in loadedCommands)
                    {

                        try
                        {
                            if (cmd.Metadata.ContainsKey("Command") && cmd.Metadata.ContainsKey("Type"))
                            {
                                // The export's "Type" metadata must equal the exact type given to
                                // the constructor; an export for a base type does not match a
                                // derived type.
                                if (_compatibleType.Equals( cmd.Metadata["Type"]))
                                    ret.Add(cmd.Metadata["Command"], cmd.Value);
                            }
                        }
                        catch (Exception ){ }
                    }
                }
                return ret;
            }
        }


    }
}
