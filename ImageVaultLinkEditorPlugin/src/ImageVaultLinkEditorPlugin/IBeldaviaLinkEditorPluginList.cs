/*
 * A typed collection of link editor plugins built on CollectionBase. The typed indexer, Add,
 * Insert and Remove pass through to the inner list. The overridden hooks throw ArgumentException
 * for anything that is not a plugin, including null, since null never passes the type test.
 */
using System;
using System.Collections;

namespace ImageVaultLinkEditorPlugin
{
    public class IBeldaviaLinkEditorPluginList : System.Collections.CollectionBase
    {
        public IBeldaviaLinkEditorPlugin this[int i]
        {
            get { return (IBeldaviaLinkEditorPlugin) List[i]; }
            set { List[i] = value; }
        }
        public int Add(IBeldaviaLinkEditorPlugin iBeldaviaLinkEditorPlugin)
        {
            return (List.Add(iBeldaviaLinkEditorPlugin));
        }
        public void Remove(IBeldaviaLinkEditorPlugin iBeldaviaLinkEditorPlugin)
        {
            List.Remove(iBeldaviaLinkEditorPlugin);
        }
        /// <summary>
        /// Compares by reference, so a distinct but equal plugin instance is not found, and -1
        /// comes back when nothing matches. Remove, by contrast, uses the inner list's own
        /// equality.
        /// </summary>
        public int GetIndex(IBeldaviaLinkEditorPlugin iBeldaviaLinkEditorPlugin)
        {
            for (int i = 0; i < Count; i++)
                if (this[i] == iBeldaviaLinkEditorPlugin) return i;
            return -1;
        }
        public void Insert(int index, IBeldaviaLinkEditorPlugin iBeldaviaLinkEditorPlugin)
        {
            List.Insert(index, iBeldaviaLinkEditorPlugin);
        }
        protected override void OnInsert(int index, object value)
        {
            if (!(value is IBeldaviaLinkEditorPlugin))
                throw new ArgumentException("value must be of type IBeldaviaLinkEditorPlugin.", "value");
        }
        protected override void OnRemove(int index, object value)
        {
            if (!(value is IBeldaviaLinkEditorPlugin))
                throw new ArgumentException("value must be of type IBeldaviaLinkEditorPlugin.", "value");
        }
        protected override void OnSet(int index, object oldValue, object newValue)
        {
            if (!(newValue is IBeldaviaLinkEditorPlugin))
                throw new ArgumentException("newValue must be of type IBeldaviaLinkEditorPlugin.", "newValue");
        }
        /// <summary>
        /// CollectionBase calls this for inserts, sets and removals, so this test alone already
        /// rejects wrong values; the other hooks repeat it.
        /// </summary>
        protected override void OnValidate(object value)
        {
            if (!(value is IBeldaviaLinkEditorPlugin))
                throw new ArgumentException("value must be of type IBeldaviaLinkEditorPlugin.");
        }
    }
}
