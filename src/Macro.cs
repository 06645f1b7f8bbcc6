/*
 * Keeps one placeholder item in an observable list while new items are inserted ahead of it;
 * MacroObject shows localized text while it is that placeholder.
 */
using System.Collections.ObjectModel;

namespace BrewerUI
{
    public class MacroObject : ISpecialObject, ISpecialObjectSkipN
    {
        string InternalMacroText = "";

        public string MacroText
        {
            get
            {
                return IsSpecial ? Localize.LocalizedTexts.Peek("MyMacroBlockAddTag") : InternalMacroText;
            }
            set
            {
                InternalMacroText = value;
            }
        }

        public bool IsSpecial
        {
            get;
            set;
        }

        public bool Editable
        {
            get;
            set;
        }

        public string ID { get; set; }

        /// <summary>
        /// Read by SpecialObservableCollection.Add as the number of trailing items that a new macro
        /// is inserted in front of.
        /// </summary>
        public int N { get { return 2; } }

        public override string ToString()
        {
            return MacroText;
        }
    }

    public class SpecialObservableCollection<T>: ObservableCollection<T> where T : ISpecialObject, new()
    {
        public SpecialObservableCollection()
        {
            T s = new T();
            s.IsSpecial = true;
            base.Add(s);
        }

        public SpecialObservableCollection(ObservableCollection<T> items) : this()
        {
            foreach (var item in items)
            {
                this.Add(item);
            }
        }

        /// <summary>
        /// Hides the base Add, so it applies only through a SpecialObservableCollection reference.
        /// Starting from [S], a MacroObject gives index 1-2 = -1, so it is inserted at 1: [S, m].
        /// The next one goes to index 0: [m2, S, m]. Plain items go before the last element.
        /// </summary>
        public new void Add(T item)
        {
            if (item is ISpecialObjectSkipN)
            {
                int specialN = (item as ISpecialObjectSkipN).N;
                if(Count - specialN < 0)
                    base.Insert(1, item);
                else
                    base.Insert(Count - specialN, item);
            }
            else
                base.Insert(Count - 1, item);
        }
    }
}
