using Microsoft.VisualStudio.TestTools.UnitTesting;
using DynamicFun.Lib;
using DynamicFun.Lib.Implementations;
using DynamicFun.Lib.Platform;
using System.Dynamic;
using System.Linq.Expressions;

namespace DynamicFun.Tests
{
    using System.Diagnostics.CodeAnalysis;
    using System.Dynamic;
    using System.Runtime.CompilerServices;
    using Microsoft.CSharp.RuntimeBinder;

    [TestClass]
    public class CommandTests
    { 


        [TestInitialize]
        public void Initialize()
        {
            // Runs before every test; CreateDirectory does nothing if the folder exists, and
            // CreateText overwrites, so reruns leave the same two files.
            System.IO.Directory.CreateDirectory(@"c:\dynamictest");
            // Disposing the writer flushes and releases the file before the test reads it.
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
            dynamic v = new DynamicFileSystemStorageObject(@"c:\dynamictest", null, "*.*", null, false);
            // The member name carries no extension, yet the folder holds file1.txt; the assertion
            // expects another DynamicFileSystemStorageObject back.
            var file1 = v.file1;
            Assert.AreEqual(typeof(DynamicFileSystemStorageObject), file1.GetType());
        }

    }
}
