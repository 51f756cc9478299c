/*
 * Prints the tree after each removal and the contents of each archive it writes. The tree's event
 * handlers print every add and removal as it happens, and Print walks the nodes recursively
 * through Childs. The zip part writes three small files to a temp folder and archives them two
 * ways, by pattern and by a file list.
 */
using System;
using System.IO;
using System.IO.Compression;
using Velrazo.Data.Compression;
using Velrazo.Data.Tree;

namespace DataExample
{
    /// <summary>
    /// Builds a small tree and removes nodes with and without collapsing the parent, then zips a
    /// few files it writes, by pattern and by list, and lists the archives with the framework's
    /// own zip reader.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            PxTree tree = new PxTree();
            // The handler reads the new node's Parent, so it needs AddNode to link the node to its
            // parent before raising NodeAdded.
            tree.NodeAdded += (s, e) => Console.WriteLine("added a node under " + e.Node.Parent.Tag);
            tree.NodeRemoved += (s, e) => Console.WriteLine("removed " + e.Node.Tag + " from the tree");
            tree.Root = new PxTreeNode { Tag = "root" };
            // Each node's own Tag is set only after AddNode returns, so when the handler runs it
            // can print only the parent's Tag.
            PxTreeNode axes = tree.AddNode(tree.Root); axes.Tag = "axes";
            PxTreeNode x = tree.AddNode(axes); x.Tag = "x";
            PxTreeNode y = tree.AddNode(axes); y.Tag = "y";
            PxTreeNode z = tree.AddNode(axes); z.Tag = "z";
            Print(tree.Root, "");

            // "y" is a Tag value, so the parent printed is "axes" if the lookup matches on Tag.
            Console.WriteLine("find \"y\": parent " + tree.FindNodeFromData("y").Parent.Tag);
            // The second argument chooses whether the parent is collapsed; with false, axes keeps
            // x and y after z is removed.
            Console.WriteLine("remove z, keep parent: " + tree.RemoveNode(z, false));
            Print(tree.Root, "");
            Console.WriteLine("remove x, collapse parent: " + tree.RemoveNode(x, true));
            Print(tree.Root, "");

            string dir = Path.Combine(Path.GetTempPath(), "DataExample");
            // CreateDirectory leaves an existing folder alone and WriteAllText overwrites, so a
            // rerun reuses the same three files.
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "a.txt"), "first file");
            File.WriteAllText(Path.Combine(dir, "b.cfg"), "second file");
            File.WriteAllText(Path.Combine(dir, "c.log"), "not archived by pattern");

            string byPattern = Path.Combine(Path.GetTempPath(), "DataExample-pattern.zip");
            // The pattern "*.txt|*.cfg" takes a.txt and b.cfg from dir and leaves c.log out.
            PxZipArchive.CreateArchive(dir, byPattern, "*.txt|*.cfg");
            List(byPattern);
            string byList = Path.Combine(Path.GetTempPath(), "DataExample-list.zip");
            // This overload takes the archive path first and then the exact files to store, here
            // only c.log.
            PxZipArchive.CreateArchive(byList, new string[] { Path.Combine(dir, "c.log") });
            List(byList);
        }

        static void Print(PxTreeNode node, string indent)
        {
            Console.WriteLine(indent + node.Tag);
            foreach (PxTreeNode child in node.Childs) { Print(child, indent + "  "); }
        }

        static void List(string zip)
        {
            Console.WriteLine(Path.GetFileName(zip) + ":");
            // Both the archive and each entry stream are disposed by their using blocks.
            using (ZipArchive archive = ZipFile.OpenRead(zip))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    using (StreamReader r = new StreamReader(entry.Open()))
                    {
                        // Length is the uncompressed size, so "first file" shows 10 bytes.
                        Console.WriteLine("  {0} ({1} bytes): {2}", entry.FullName, entry.Length, r.ReadToEnd());
                    }
                }
            }
        }
    }
}
