/*
 * Tests for dynamic storage objects and the commands they pick up as MEF exports. Initialize
 * writes two text files to a fixed folder before each test. The tests then read members off a
 * FileSystemStorageObject, capture the console output of Program.Main and apply method calls and
 * operators to file objects. The exported classes below supply the commands and carry "Command"
 * and "Type" metadata; the assertions expect the library to choose a command by that metadata.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using DynamicFun.Lib;
using DynamicFun.Lib.Implementations;
using System.Dynamic;
using System.Linq.Expressions;

namespace DynamicFun.Tests
{
    using System.ComponentModel.Composition;
    using System.Diagnostics.CodeAnalysis;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using Microsoft.CSharp.RuntimeBinder;

    [TestClass]
    public class CommandTests
    { 


        [TestInitialize]
        public void Initialize()
        {
            // CreateDirectory does nothing if the folder already exists, and CreateText overwrites
            // any existing file, so each test starts with the same two files and contents.
            System.IO.Directory.CreateDirectory(@"c:\dynamictest");
            using (var writer = System.IO.File.CreateText(@"c:\dynamictest\file1.txt"))
            {
                writer.Write("hello I'm file1");
            }
            using (var writer = System.IO.File.CreateText(@"c:\dynamictest\file2.txt"))
            {
                writer.Write("hello I'm file2");
            }
        }



        [TestMethod]
        public void TestMemberAccess()
        {
            dynamic v = new FileSystemStorageObject(@"c:\dynamictest", null, "*.*", null, false);
            // The member name carries no extension, yet the folder holds file1.txt; the assertion
            // expects another FileSystemStorageObject back.
            var file1 = v.file1;
            // GetType is compared exactly, so a subclass of FileSystemStorageObject would fail
            // this assertion.
            Assert.AreEqual(typeof(FileSystemStorageObject), file1.GetType());
        }

        [TestMethod]
        public void ProgramListsPluginCommands()
        {
            var output = new System.IO.StringWriter();
            var console = System.Console.Out;
            // Main prints to Console.Out, so the output is captured here, and the finally block
            // restores the writer even if Main throws, keeping later output out of this
            // StringWriter.
            System.Console.SetOut(output);
            try
            {
                // Main is looked up as static and non-public and is given an empty argument array.
                typeof(Program).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { new string[0] });
            }
            finally
            {
                System.Console.SetOut(console);
            }
            // The trailing newline would leave an empty last entry, which RemoveEmptyEntries
            // drops, so "touch\nwipe\n" becomes two names. Order is ignored, but a name printed
            // twice would fail.
            CollectionAssert.AreEquivalent(new[] { "touch", "wipe" }, output.ToString().Split(System.Environment.NewLine, System.StringSplitOptions.RemoveEmptyEntries));
        }

        [TestMethod]
        public void StorageCommandsAndOperatorsRunFromPlugins()
        {
            // A fresh temporary folder keeps this test apart from the fixed fixture folder.
            var dir = System.IO.Directory.CreateTempSubdirectory().FullName;
            System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "a.txt"), "A");
            System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "b.txt"), "B");
            dynamic fs = new FileSystemStorageObject(dir);

            // ShoutCommand appends its argument to MemberName, so "txt!" means the last member
            // name in the chain is "txt".
            Assert.AreEqual("txt!", fs.a.txt.Shout("!"));
            // ConcatCommand reads both files, giving "A" + "B".
            Assert.AreEqual("AB", fs.a.txt + fs.b.txt);
            // NotCommand gives false here, so this file's StoreItemType is not Unspecified.
            Assert.AreEqual(false, !fs.a.txt);
            // Exported for another storage type, so FileInfo is asked and has no such method.
            Assert.ThrowsExactly<System.InvalidOperationException>(() => fs.a.txt.Foreign());
        }
    }

    [Export(typeof(IDynamicFileSystemCommand))]
    [ExportMetadata("Command", "touch")]
    public class TouchCommand : IDynamicFileSystemCommand
    {
        /// <summary>
        /// Execute returns null, and the listing test only checks the command names.
        /// </summary>
        public DynamicFileSystemObject Execute(object[] args) { return null; }
    }

    [Export(typeof(IDynamicFileSystemCommand))]
    [ExportMetadata("Command", "wipe")]
    public class WipeCommand : IDynamicFileSystemCommand
    {
        public DynamicFileSystemObject Execute(object[] args) { return null; }
    }

    [Export(typeof(IDynamicStorageCommand))]
    [ExportMetadata("Command", "Shout")]
    [ExportMetadata("Type", typeof(FileSystemStorageObject))]
    public class ShoutCommand : IDynamicStorageCommand
    {
        public bool Execute(DynamicStorageObject caller, object partner, object[] args, out object result)
        {
            // Reads args[0], so calling Shout with no argument throws IndexOutOfRangeException.
            result = caller.MemberName + args[0];
            return true;
        }
    }

    [Export(typeof(IDynamicStorageCommand))]
    [ExportMetadata("Command", ExpressionType.Add)]
    [ExportMetadata("Type", typeof(FileSystemStorageObject))]
    public class ConcatCommand : IDynamicStorageCommand
    {
        public bool Execute(DynamicStorageObject caller, object partner, object[] args, out object result)
        {
            // The cast throws InvalidCastException when the right operand is not a
            // DynamicStorageObject.
            result = System.IO.File.ReadAllText(caller.CurrentPath) + System.IO.File.ReadAllText(((DynamicStorageObject)partner).CurrentPath);
            return true;
        }
    }

    [Export(typeof(IDynamicStorageCommand))]
    [ExportMetadata("Command", ExpressionType.Not)]
    [ExportMetadata("Type", typeof(FileSystemStorageObject))]
    public class NotCommand : IDynamicStorageCommand
    {
        public bool Execute(DynamicStorageObject caller, object partner, object[] args, out object result)
        {
            result = caller.StoreItemType == ObjectType.Unspecified;
            return true;
        }
    }

    [Export(typeof(IDynamicStorageCommand))]
    [ExportMetadata("Command", "Foreign")]
    [ExportMetadata("Type", typeof(DynamicFileSystemObject))]
    public class ForeignCommand : IDynamicStorageCommand
    {
        public bool Execute(DynamicStorageObject caller, object partner, object[] args, out object result)
        {
            result = "foreign";
            return true;
        }
    }
}
