namespace DynamicFun {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.ComponentModel.Composition.Hosting;
    using System.Linq;
    using DynamicFun.Lib;

    public class Program {
        /// <summary>
        /// These are the command handlers loaded from the plug-in libraries.
        /// </summary>
        [ImportMany]
        public Lazy<IDynamicFileSystemCommand, IDictionary<string, object>>[] Commands { get; set; }

        static void Main(string[] args) {
            Program p = new Program();

            // Only the current working directory is scanned, not necessarily the executable's
            // folder, and only assemblies whose file names match this pattern are loaded.
            var catalog = new DirectoryCatalog(Environment.CurrentDirectory, "*.Commands*.dll");
            var container = new CompositionContainer(catalog);
            // Composition fills Commands, so it must run before the loop; until then the property
            // is null.
            container.ComposeParts(p);

            foreach (var item in p.Commands) {
                // An export that lacks a "Command" metadata entry makes this lookup throw.
                Console.WriteLine(item.Metadata["Command"]);
            }
        }
    }
}
