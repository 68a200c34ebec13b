/*
 * Tests two dynamic wrappers over a small temporary directory tree. Dotted member access walks
 * path segments, and the tests expect dotted segments to join into file names. Calls that are not
 * wrapper members are expected to act on the underlying file. Each test reads the files that
 * Initialize creates.
 */
using System;
using System.IO;
using System.Linq;
using DynamicFun.Lib;
using DynamicFun.Lib.Implementations;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DynamicFun.Tests
{
    [TestClass]
    public class FileSystemTests
    {
        /// <summary>
        /// Root of this test's temporary tree, which Initialize sets to a new directory for every
        /// test.
        /// </summary>
        private string dir;

        [TestInitialize]
        public void Initialize()
        {
            // data: readme.txt, b.txt, "my file.txt", docs/readme.txt
            dir = Directory.CreateTempSubdirectory().FullName;
            Directory.CreateDirectory(Path.Combine(dir, "docs"));
            File.WriteAllText(Path.Combine(dir, "readme.txt"), "read me");
            File.WriteAllText(Path.Combine(dir, "b.txt"), "b");
            File.WriteAllText(Path.Combine(dir, "my file.txt"), "mine");
            File.WriteAllText(Path.Combine(dir, "docs", "readme.txt"), "docs!");
        }

        [TestMethod]
        public void StorageObjectWalksAndForwardsCalls()
        {
            dynamic fs = new FileSystemStorageObject(dir);

            // The nested readme holds "docs!", so its expected length is five bytes.
            Assert.AreEqual(5L, fs.docs.readme.txt.GetLength());
            // copy.txt does not exist yet, but the wrapper still yields a target that CopyTo
            // creates.
            fs.readme.txt.CopyTo(fs.copy.txt);
            Assert.AreEqual("read me", File.ReadAllText(Path.Combine(dir, "copy.txt")));
            Assert.AreEqual(1, fs.docs.GetFiles().Length);
            // The indexer reaches names with a space, which cannot be written as dotted segments.
            fs["my file.txt"].SetIsReadOnly(true);
            Assert.IsTrue(new FileInfo(Path.Combine(dir, "my file.txt")).IsReadOnly);

            // The directory has no Frobnicate method, so the wrapper is expected to raise this
            // exact message.
            var error = Assert.ThrowsExactly<InvalidOperationException>(() => fs.docs.Frobnicate());
            StringAssert.Contains(error.Message, "Unable to invoke method Frobnicate on item docs.");
        }

        [TestMethod]
        public void StorageObjectListsFilteredChildrenByFullPath()
        {
            // The "*.txt" filter leaves out the docs directory, so three children remain, each
            // named by its full path.
            var fs = new FileSystemStorageObject(dir, null, "*.txt");
            var expected = new[] { "readme.txt", "b.txt", "my file.txt" }.Select(name => Path.Combine(dir, name)).ToArray();

            CollectionAssert.AreEquivalent(expected, fs.GetChildren().Select(child => child.MemberName).ToArray());
            CollectionAssert.AreEquivalent(expected, fs.GetDynamicMemberNames().ToArray());
        }

        [TestMethod]
        public void DottedNamesJoinAcrossSeveralSteps()
        {
            File.WriteAllText(Path.Combine(dir, "my.data.txt"), "data");
            dynamic fs = new FileSystemStorageObject(dir);

            // "my.data.txt" spans three segments and "copy.of.data.txt" spans four, so both joins
            // must cross several steps.
            fs.my.data.txt.CopyTo(fs.copy.of.data.txt);

            Assert.AreEqual("data", File.ReadAllText(Path.Combine(dir, "copy.of.data.txt")));
        }

        [TestMethod]
        public void IndexOfMissingEntryFails()
        {
            dynamic fs = new FileSystemStorageObject(dir);

            // A missing name fails binding instead of returning an empty item.
            Assert.ThrowsExactly<RuntimeBinderException>(() => fs["missing.txt"]);
        }

        [TestMethod]
        public void OlderWalkerRenamesAndDeletes()
        {
            var walker = new DynamicFileSystemObject(dir, null, "*.txt");
            dynamic fs = walker;

            Assert.AreEqual(3, walker.Children.Count());
            Assert.IsTrue(fs.readme.txt.Rename("renamed.txt"));
            Assert.IsTrue(File.Exists(Path.Combine(dir, "renamed.txt")));
            Assert.IsTrue(fs.renamed.txt.Delete());
            Assert.IsFalse(File.Exists(Path.Combine(dir, "renamed.txt")));
            // For a missing entry, Rename throws a plain Exception while Delete only returns
            // false.
            Assert.ThrowsExactly<Exception>(() => fs.missing.Rename("x.txt"));
            Assert.IsFalse(fs.missing.Delete());
        }
    }
}
