/*
 * Maps dynamic member access onto the local file system. `root.docs` becomes a node for the child
 * directory, while `root.readme.txt` is resolved in steps by trying dotted names up the parent
 * chain. A member name that matches nothing becomes a placeholder node. Method calls go first to
 * loaded commands, then to `DirectoryInfo` or `FileInfo` members by reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DynamicFun.Lib;
using System.Dynamic;
using DynamicFun.Lib.Properties;

namespace DynamicFun.Lib.Implementations
{
    public class FileSystemStorageObject : DynamicStorageObject
    {
        
        /// <summary>
        /// `dummy` forces `Unspecified`. A real path that does not exist also leaves the base
        /// default `Unspecified`. `MemberName` falls back to the whole path, and a null filter
        /// keeps "*.*".
        /// </summary>
        public FileSystemStorageObject(string path, string memberName = null, string filter = "*.*", FileSystemStorageObject parent = null, bool dummy = false)
            : base(path, parent)
        {
            if (!dummy)
            {
                if (System.IO.File.Exists(path)) this.StoreItemType = ObjectType.File;
                else if (System.IO.Directory.Exists(path)) this.StoreItemType = ObjectType.Directory;
            }
            else this.StoreItemType = ObjectType.Unspecified;
            this.MemberName = memberName==null?path:memberName;
            if (filter != null)
                this.Filter = filter;
        }

        public override bool TryGetIndex(GetIndexBinder binder, object[] indexes, out object result)
        {
            // Indexing allows names that member syntax cannot express, for example `dir["a
            // b.txt"]`.
            var path = System.IO.Path.Combine(CurrentPath, indexes[0] as string);

            if (System.IO.File.Exists(path) || System.IO.Directory.Exists(path))
            {
                result = new FileSystemStorageObject(path, indexes[0] as string, Filter, this);
                return true;
            }
            result = null;
            return false;
        }
        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {


            if (Commands.ContainsKey(binder.Name))
            {
                // The command's own return value is ignored; a found command always counts as
                // handled.
                Commands[binder.Name].Execute(this, null, args, out result);
                return true;
            }
            if (System.IO.Directory.Exists(CurrentPath) && this.StoreItemType!= ObjectType.Unspecified)
            {
                var info = new System.IO.DirectoryInfo(CurrentPath);
                if (TryInvokeMethodOrProperty(info, binder.Name, args, out result))
                    return true;
            }
            else
            {
                // Files and unresolved placeholder nodes both use `FileInfo` on the projected
                // path, so placeholders can still reach file members.
                var info = new System.IO.FileInfo(ProjectedPath);
                if (TryInvokeMethodOrProperty(info, binder.Name, args, out result))
                    return true;
            }

            // Throws instead of returning false, so the caller gets the formatted message rather
            // than a binder error.
            throw new InvalidOperationException(String.Format(DynamicFun.Lib.Properties.Settings.Default.ErrorInvalid, binder.Name, MemberName));
        }
        

        public override IEnumerable<string> GetDynamicMemberNames()
        {
            // Entries come back prefixed with `CurrentPath`, not as bare member names.
            return System.IO.Directory.GetFileSystemEntries(CurrentPath, Filter);
        }
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            var pathProposal = System.IO.Path.Combine(this.CurrentPath, binder.Name);
            if(TryGetQualifiedPath(binder.Name, pathProposal, out result))return true;
            // Never fails: an unknown name becomes a placeholder that a later segment may complete
            // into a dotted file name.
            result = new FileSystemStorageObject(CurrentPath, binder.Name, Filter, this, true);

            return true;
        }

        /// <summary>
        /// Tries the plain name first, then prepends each ancestor's member name in turn. The new
        /// node's parent is the ancestor where the match was found, and its member name stays the
        /// last segment.
        /// </summary>
        private bool TryGetQualifiedPath(string memberName, string path, out object result)
        {
            FileSystemStorageObject travel = this;
            string memberTravel = memberName;
            if (System.IO.File.Exists(path) || System.IO.Directory.Exists(path))
            {
                result = new FileSystemStorageObject(path, memberName, Filter, this);
                return true;
            }
            while (travel != null)
            {
                memberTravel = travel.MemberName + "." + memberTravel;
                path = System.IO.Path.Combine(this.CurrentPath, memberTravel);
                if (System.IO.File.Exists(path) || System.IO.Directory.Exists(path))
                {
                    result = new FileSystemStorageObject(path, memberName, Filter, travel);
                    return true;
                }

                // The walk stops at the root, or at a parent that is not a file-system node.
                travel = travel.Parent as FileSystemStorageObject;
                

            }
            result = null;
            return false;
        }

        public override IEnumerable<DynamicStorageObject> GetChildren()
        {
            var entries = System.IO.Directory.GetFileSystemEntries(CurrentPath, Filter);
            // Children are built without a parent, and their member name is the full entry path.
            return entries.Select(entry => new FileSystemStorageObject(entry, null, Filter));
        }
    }
}
