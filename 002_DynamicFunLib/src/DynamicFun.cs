/*
 * Wraps a file-system path in a dynamic object, so that member access walks into files and
 * directories. Reading a member first joins its name to the current path. If that fails, it
 * retries with dotted names built from the member names up the Parent chain. When nothing matches,
 * it returns a placeholder that keeps the current path and stays Unspecified, so chaining can go
 * on. The type is found once, in the constructor, and never refreshed.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;

namespace DynamicFun.Lib
{
    public class DynamicFileSystemObject :DynamicObject
    {
        private string _curPath;
        public enum ObjectType {File, Directory, Unspecified };
        string _filter = "*.*";
        private ObjectType _type = ObjectType.Unspecified;
        /// <summary>
        /// With dummy true, the existence checks are skipped, so the type stays Unspecified even
        /// for a real path. A null memberName falls back to the full path.
        /// </summary>
        public DynamicFileSystemObject(string path, string memberName = null, string filter = "*.*", DynamicFileSystemObject parent = null, bool dummy = false)
        {
            if (!dummy)
            if (File.Exists(path))
                _type = ObjectType.File;
            else if (Directory.Exists(path))
                _type = ObjectType.Directory;
            else
                _type = ObjectType.Unspecified;
            MemberName = memberName == null ? path : memberName;
            _curPath = path;
            if (filter != null)
                _filter = filter;

            Parent = parent;

        }
        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            // Defers to the DynamicObject default, which reports failure, so dynamic method calls
            // fail at binding.
            return base.TryInvokeMember(binder, args, out result);
        }

        public override IEnumerable<string> GetDynamicMemberNames()
        {
            // Yields full entry paths rather than bare names, and needs _curPath to be a
            // directory.
            return Directory.GetFileSystemEntries(this._curPath, _filter);
        }

        DynamicFileSystemObject Parent { get; set; }
        string MemberName { get; set; }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            string curPath = Path.Combine(_curPath, binder.Name);
           if (File.Exists(curPath) || Directory.Exists(curPath))
            {
                result = new DynamicFileSystemObject(curPath, binder.Name, _filter, this);
                return true;
            }

            // Example: a placeholder "notes" at C:\data, then .txt: C:\data\txt is missing, so the
            // loop tries C:\data\notes.txt.
            var parent = this;
            var name = binder.Name;

            while (parent != null)
            {
                name = parent.MemberName + "." + name;
                curPath = Path.Combine(_curPath, name);
                if (File.Exists(curPath) || Directory.Exists(curPath))
                {
                    result = new DynamicFileSystemObject(curPath, binder.Name, _filter, parent);
                    return true;
                }
                parent = parent.Parent;
            }

            result = new DynamicFileSystemObject(_curPath, binder.Name, _filter, this, true);

            // Always succeeds, so a missing entry never raises a binder error.
            return true;
        }
        public IEnumerable<DynamicFileSystemObject> Children {
            get
            {
                // Children get no parent and use their full path as member name, so dotted lookups
                // from them take little from ancestors.
                return Directory.GetFileSystemEntries(_curPath, _filter).Select(entry => new DynamicFileSystemObject(entry, null, _filter));
            }
            }
        public bool Rename(string newName)
        {
            CheckIfValid();
            string path = this._curPath;
            if (File.Exists(path))
            {
                // newName replaces only the last segment. This object still holds the old path
                // afterwards.
                File.Move(path,Path.Combine(Path.GetDirectoryName(path),newName));
                return true;
            }
            else if (Directory.Exists(path))
            {
                Directory.Move(path, Path.Combine(Directory.GetParent(path).FullName, newName));
                return true;
            }

            return false;
            
        }
        public bool Delete()
        {
            // A placeholder keeps its parent's path, so that path is not its own to delete.
            if (_type == ObjectType.Unspecified)
                return false;
            string curPath = this._curPath;
            if (File.Exists(curPath))
            {
                File.Delete(curPath);
                return true;
            }
            else if (Directory.Exists(curPath))
            {
                // The non-recursive overload only removes an empty directory.
                Directory.Delete(curPath);
                return true;
            }

            return false;
        }

        private void CheckIfValid()
        {
            if (_type == ObjectType.Unspecified)
                throw new Exception("This item doesn't exist in the file system - " + this.MemberName);
        }
    }
    /// <summary>
    /// Contract for a command that takes loose arguments and yields a file-system object.
    /// </summary>
    public interface IDynamicFileSystemCommand
    {
        DynamicFileSystemObject Execute(object[] args);
    }
}
