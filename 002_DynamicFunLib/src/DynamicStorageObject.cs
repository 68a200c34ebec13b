/*
 * Dynamic node for a storage tree, with children and path handling left to subclasses. The first
 * construction of each runtime subtype loads that type's commands through `CommandLoader` into a
 * static cache. Unary and binary operators on the node dispatch to cached commands keyed by the
 * operation. Member names that do not resolve to a real item produce nodes marked `Unspecified`.
 * `ProjectedPath` joins those names with dots to recover a dotted file name such as "readme.txt".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Dynamic;

namespace DynamicFun.Lib
{
    public abstract class DynamicStorageObject : DynamicObject
    {

        private string _filter = "*.*";


        private string _curPath;
        private ObjectType _type = ObjectType.Unspecified;
        private string memberName;
        private DynamicStorageObject parent;
        /// <summary>
        /// Shared by every subclass and keyed by runtime type, so plugins are loaded once per type,
        /// not once per instance.
        /// </summary>
        private static Dictionary<Type, Dictionary<object, IDynamicStorageCommand>> commandsCache;


        public DynamicStorageObject(string path, DynamicStorageObject parent = null)
        {
            this.CurrentPath = path;
            this.Parent = parent;

            if (CommandsCache == null)
                CommandsCache = new Dictionary<Type, Dictionary<object, IDynamicStorageCommand>>();

            if (!CommandsCache.ContainsKey(this.GetType()))
            {
                // The filter matches file names containing ".Commands." in the current working
                // directory.
                CommandLoader cmdloader = new CommandLoader(this.GetType(), "*.Commands.*");
                CommandsCache.Add(this.GetType(), cmdloader.Commands);
            }

        }

        protected static Dictionary<Type, Dictionary<object, IDynamicStorageCommand>> CommandsCache
        {
            get { return commandsCache; }
            set { commandsCache = value; }
        }

        public Dictionary<object, IDynamicStorageCommand> Commands
        {
            get { return CommandsCache[this.GetType()]; }
        }


        public abstract IEnumerable<DynamicStorageObject> GetChildren();

        
        public ObjectType StoreItemType
        {
            get { return _type; }
            set { _type = value; }
        }


        public string MemberName
        {
            get { return memberName; }
            set { memberName = value; }
        }

        public string CurrentPath
        {
            get { return _curPath; }
            set { _curPath = value; }
        }

        public string ProjectedPath
        {
            get
            {
                // Only nodes standing for unresolved member segments need projection. For example,
                // with `CurrentPath` "C:\docs", `root.readme.txt` gives a node "txt" whose parent
                // "readme" is `Unspecified` and whose grandparent is a `Directory`. That walk
                // yields "readme.txt", and the result is "C:\docs\readme.txt".
                if (StoreItemType == ObjectType.Unspecified)
                {
                    DynamicStorageObject traveler = this.Parent;
                    string localPath = this.MemberName;
                    while (traveler != null && traveler.StoreItemType == ObjectType.Unspecified)
                    {
                        localPath = traveler.MemberName + "." + localPath;
                        traveler = traveler.Parent;
                    }
                    return Path.Combine(this.CurrentPath, localPath);
                }
                return this.CurrentPath;
            }
        }

        public string Filter
        {
            get { return _filter; }
            set { _filter = value; }
        }

        public DynamicStorageObject Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        /// <summary>
        /// True only once the node has been resolved to an existing file or directory.
        /// </summary>
        protected bool CanExecute()
        {
            return StoreItemType != ObjectType.Unspecified;
        }

       
        /// <summary>
        /// Calls a method on `targetObject` by reflection, or reads or writes a property when the
        /// name begins with "Get" or "Set". Storage-node arguments are passed as path strings. The
        /// method must match the argument runtime types exactly, so every argument must be
        /// non-null.
        /// </summary>
        protected virtual bool TryInvokeMethodOrProperty(object targetObject, string methodOrProperty, object[] args, out object result)
        {
            result = null;
            var objType = targetObject.GetType();
            
            List<Type> types = new List<Type>();
            var newArgs = new List<object>();

            foreach (var arg in args)
            {
                if (arg is DynamicStorageObject)
                {
                    types.Add(typeof(string));
                    var node = arg as DynamicStorageObject;
                    if (node.StoreItemType == ObjectType.Unspecified) newArgs.Add(node.ProjectedPath);
                    else newArgs.Add(node.CurrentPath);
                }
                else
                {
                    types.Add(arg.GetType());
                    newArgs.Add(arg);
                }
            }
            MethodInfo fobjMethod = objType.GetMethod(methodOrProperty, types.ToArray());
            if (fobjMethod != null)
            {
                result = fobjMethod.Invoke(targetObject, newArgs.ToArray());
                return true;
            }
            else if (methodOrProperty.StartsWith("Get"))
            {
                // For example, "GetLength" reads the `Length` property.
                var propName = methodOrProperty.Substring(3);
                var pobj = objType.GetProperty(propName);
                if (pobj != null)
                {
                    result = pobj.GetValue(targetObject, null);
                    return true;
                }
            }
            else if (methodOrProperty.StartsWith("Set"))
            {
                var propName = methodOrProperty.Substring(3);
                var pobj = objType.GetProperty(propName);
                if (pobj != null)
                {
                    // Writes the first converted argument; any further arguments are ignored.
                    pobj.SetValue(targetObject, newArgs[0], null);
                    return true;
                }
            }
            return false;
        }
        
        public override bool TryUnaryOperation(UnaryOperationBinder binder, out object result)
        {
            // Keys are `ExpressionType` values boxed as objects; `Dictionary<object,…>` compares
            // them by `Equals`, so a matching enum value is found.
            if (Commands.ContainsKey(binder.Operation))
            {
                return Commands[binder.Operation].Execute(this, null, null, out result);
            }
            else
                return base.TryUnaryOperation(binder, out result);
        }

        public override bool TryBinaryOperation(BinaryOperationBinder binder, object arg, out object result)
        {
            if (Commands.ContainsKey(binder.Operation))
            {
                // The right-hand operand is passed as the partner, and no argument array is given.
                return Commands[binder.Operation].Execute(this, arg, null, out result);
            }
            else
                return base.TryBinaryOperation(binder, arg, out result);
        }

    }
}
