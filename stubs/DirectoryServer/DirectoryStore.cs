// Stand-in for the directory server (the product's server and its protocol can't be had here): the
// directory lives in an XML file of nested <Item> elements, read once and written back on change.
// The file is the appSettings key "DirectoryServerFile" (relative paths are taken from the
// assembly's folder, before any shadow copy), by default directory.xml beside the assembly.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Torrira.Common.Collections;

namespace DirectoryServer
{
    internal static class DirectoryStore
    {
        private static XDocument m_document;
        private static Dictionary<uint, XElement> m_items;
        internal static readonly object Lock = new object();

        internal static string FilePath
        {
            get
            {
                string file = ConfigurationManager.AppSettings["DirectoryServerFile"];
                return Path.Combine(Path.GetDirectoryName(new Uri(typeof(DirectoryStore).Assembly.CodeBase).LocalPath), string.IsNullOrEmpty(file) ? "directory.xml" : file);
            }
        }

        private static XDocument Document
        {
            get
            {
                lock (Lock)
                {
                    if (m_document == null)
                    {
                        m_document = XDocument.Load(FilePath);
                        m_items = m_document.Descendants("Item").ToDictionary(e => Id(e));
                    }
                    return m_document;
                }
            }
        }

        internal static IEnumerable<XElement> All
        {
            get { return Document.Descendants("Item"); }
        }

        internal static XElement Find(uint _id)
        {
            XElement item = null;
            return Document != null && m_items.TryGetValue(_id, out item) ? item : null;
        }

        /// <summary>
        /// The items under an item (0 = the whole directory), its children only or all below it.
        /// </summary>
        internal static IEnumerable<XElement> Below(uint _id, bool _recursive)
        {
            XElement parent = _id == 0 ? Document.Root : Find(_id);
            if (parent == null)
            {
                return new XElement[0];
            }
            return _recursive ? parent.Descendants("Item") : parent.Elements("Item");
        }

        internal static XElement Add(uint _parentId, uint _type, string _name)
        {
            lock (Lock)
            {
                XElement parent = Find(_parentId);
                XElement item = new XElement("Item", new XAttribute("Id", m_items.Keys.Max() + 1), new XAttribute("Type", _type), new XAttribute("Name", _name));
                parent.Add(item);
                m_items.Add(Id(item), item);
                return item;
            }
        }

        internal static void Remove(XElement _item)
        {
            lock (Lock)
            {
                foreach (XElement item in _item.DescendantsAndSelf("Item"))
                {
                    m_items.Remove(Id(item));
                }
                _item.Remove();
            }
        }

        internal static void Save()
        {
            lock (Lock)
            {
                Document.Save(FilePath);
            }
        }

        internal static uint Id(XElement _item)
        {
            return _item == null ? 0 : (uint)_item.Attribute("Id");
        }

        internal static uint Type(XElement _item)
        {
            return (uint?)_item.Attribute("Type") ?? 0;
        }

        internal static uint State(XElement _item)
        {
            return (uint?)_item.Attribute("State") ?? 0;
        }

        internal static uint ParentId(XElement _item)
        {
            return Id(_item.Parent.Name == "Item" ? _item.Parent : null);
        }

        /// <summary>
        /// An alias (an item with Ref) stands for the item it refers to.
        /// </summary>
        internal static XElement Target(XElement _item)
        {
            return _item.Attribute("Ref") == null ? _item : Find((uint)_item.Attribute("Ref"));
        }

        internal static string Name(XElement _item)
        {
            return (string)_item.Attribute("Name") ?? (_item.Attribute("Ref") == null ? "" : Name(Target(_item)));
        }

        /// <summary>
        /// The nearest of the item and the items above it that passes the test, or null.
        /// </summary>
        internal static XElement Up(XElement _item, Func<XElement, bool> _test)
        {
            return _item == null ? null : _item.AncestorsAndSelf("Item").FirstOrDefault(_test);
        }

        internal static XElement Page(XElement _item, uint _kind)
        {
            return _item.Elements("Page").FirstOrDefault(p => (uint)p.Attribute("Kind") == _kind);
        }

        internal static string Field(XElement _item, uint _kind, string _name)
        {
            XElement page = Page(_item, _kind);
            return page == null ? null : page.Elements("Field").Where(f => (string)f.Attribute("Name") == _name).Select(f => f.Value).FirstOrDefault();
        }

        /// <summary>
        /// A field of any page of the item, or of the nearest item above that has it.
        /// </summary>
        internal static string FieldUp(XElement _item, string _name)
        {
            return _item.AncestorsAndSelf("Item").SelectMany(i => i.Elements("Page").Elements("Field")).Where(f => (string)f.Attribute("Name") == _name).Select(f => f.Value).FirstOrDefault();
        }

        /// <summary>
        /// Sets a field, making its page if needed; true when the value changed.
        /// </summary>
        internal static bool SetField(XElement _item, uint _kind, string _name, string _value)
        {
            lock (Lock)
            {
                XElement page = Page(_item, _kind);
                if (page == null)
                {
                    _item.Add(page = new XElement("Page", new XAttribute("Kind", _kind)));
                }
                XElement field = page.Elements("Field").FirstOrDefault(f => (string)f.Attribute("Name") == _name);
                if (field != null && field.Value == _value)
                {
                    return false;
                }
                if (field == null)
                {
                    page.Add(field = new XElement("Field", new XAttribute("Name", _name)));
                }
                field.Value = _value ?? "";
                return true;
            }
        }

        internal static int Int(string _value)
        {
            int value = 0;
            int.TryParse(_value, out value);
            return value;
        }

        internal static bool Flag(string _value)
        {
            return _value == "1" || string.Compare(_value, "true", true) == 0;
        }

        /// <summary>
        /// The rows of a directory list: ID, ParentID, Name, Type, Status and FullName of each item
        /// (an alias keeps its own ID and ParentID and shows the rest of the item it refers to).
        /// </summary>
        internal static VoxDataList List(IEnumerable<XElement> _items)
        {
            DataTable table = new DataTable("Items");
            table.Columns.Add("ID", typeof(uint));
            table.Columns.Add("ParentID", typeof(uint));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Type", typeof(uint));
            table.Columns.Add("Status", typeof(uint));
            table.Columns.Add("FullName", typeof(string));
            foreach (XElement item in _items)
            {
                XElement target = Target(item);
                string fullName = (Field(target, PageType.User, "FirstName") + " " + Field(target, PageType.User, "LastName")).Trim();
                table.Rows.Add(Id(item), ParentId(item), Name(item), Type(target), State(target), fullName);
            }
            return new VoxDataList(table);
        }
    }
}
