using System;
using System.Collections;
using System.Text.RegularExpressions;
using CollectionTypes = Collections;

namespace Headers.Parsing {
    /// <summary>
    /// Keys map to FontDescriptor entries; each key holds one entry, and merging decides whether a
    /// new entry replaces it.
    /// </summary>
    class ValueCollection : StyleValues.IValueCollection {
        static Regex attributePattern;
        Hashtable items;
        CollectionTypes.CollectionItem source;

        public ValueCollection() {
            this.items = new Hashtable();
        }

        public ValueCollection(string text) {
            this.items = new Hashtable();
            ValueCollection parsed;
            parsed = Parse(ref text);
            if (((parsed!= null))) {
                this.items = ((Hashtable)(parsed.items.Clone()));
            }
        }

        public CollectionTypes.CollectionItem Source() {
            return this.source;
        }

        /// <summary>
        /// Cached on first call and never rebuilt, so keys added later by Set or Parse do not
        /// appear here.
        /// </summary>
        string[] keys;
        public string[] Keys() {
            if (((keys == null))) {
                this.keys = new string[this.items.Count];
                this.items.Keys.CopyTo(this.keys, 0);
            }
            return this.keys;
        }

        /// <summary>
        /// Each entry's key text is followed by the same separator literal, including after the
        /// last one; an empty collection gives an empty string.
        /// </summary>
        public string Serialize() {
            string text;
            text = string.Empty;
            IDictionaryEnumerator enumerator;
            enumerator = this.items.GetEnumerator();
            while (enumerator.MoveNext()) {
                Fonts.FontDescriptor descriptor;
                descriptor = ((Fonts.FontDescriptor)(enumerator.Value));
                text = text + descriptor.BuildKey() + Resources2.StringTable.GetLiteral(11992);
            }
            return text;
        }

        public int NumberOfItems {
            get {
                return items.Count;
            }
        }



        /// <summary>
        /// Consumes matched attributes from the front of text, and the ref argument is left holding
        /// whatever follows the list.
        /// </summary>
        internal static ValueCollection Parse(ref string text) {
            bool bracketed;
            bracketed = false;
            text = text.Trim();
            // An opening literal marks a bracketed list, which then requires a closing literal
            // after the attributes.
            if (text.StartsWith(Resources2.StringTable.GetLiteral(11998))) {
                text = text.Substring(1).Trim();
                bracketed = true;
            }
            ValueCollection result;
            result = new ValueCollection();
            Match match;
            match = attributePattern.Match(text);
            while (match.Success) {
                string key;
                key = match.Groups[Resources2.StringTable.GetLiteral(12004)].Value;
                string attribute;
                attribute = match.Groups[Resources2.StringTable.GetLiteral(12016)].Value;
                string value;
                value = match.Groups[Resources2.StringTable.GetLiteral(12030)].Value;
                Fonts.FontDescriptor descriptor;
                descriptor = new Fonts.FontDescriptor(key, attribute, value, 0);
                bool add;
                add = false;
                // A duplicate key replaces the earlier entry unless the earlier value equals the
                // protected literal and the new value does not; a later protected value still
                // wins.
                if (result.items.ContainsKey(key)) {
                    string existingValue;
                    existingValue = ((Fonts.FontDescriptor)(result.items[key])).Variant;
                    if (((existingValue != Resources2.StringTable.GetLiteral(12050)) || (value == Resources2.StringTable.GetLiteral(12050)))) {
                        result.items.Remove(key);
                        add = true;
                    }
                }
                else {
                    add = true;
                }
                if (add) {
                    result.items.Add(key, descriptor);
                }
                // The pattern is matched against the trimmed remainder each time, so the loop ends
                // when the next text is not an attribute; a zero-length match would not shorten
                // text.
                text = text.Substring(match.Length).Trim();
                match = attributePattern.Match(text);
            }
            text = text.Trim();
            // The closing literal is consumed if present even when the list was not bracketed.
            if (text.StartsWith(Resources2.StringTable.GetLiteral(12072))) {
                text = text.Substring(1);
            }
            else {
                // A bracketed list without its closing literal is rejected rather than returned
                // partially.
                if (bracketed) {
                    throw new System.Exception(Resources2.StringTable.GetLiteral(12078), null);
                }
            }
            return result;
        }

        public string GetAttribute(string key) {
            if (this.items.ContainsKey(key)) {
                return ((Fonts.FontDescriptor)(this.items[key])).FontStyle;
            }
            return string.Empty;
        }

        public string GetValue(string key) {
            if (this.items.ContainsKey(key)) {
                return ((Fonts.FontDescriptor)(this.items[key])).Variant;
            }
            return string.Empty;
        }

        /// <summary>
        /// A new key is always stored. An existing protected value blocks any non-protected value
        /// regardless of priority; otherwise an equal or higher priority replaces it, so ties
        /// favour the latest call.
        /// </summary>
        public void Set(string key, string attribute, string value, int priority) {
            if (this.items.ContainsKey(key) == false) {
                this.items[key] = new Fonts.FontDescriptor(key, attribute, value, priority);
                return;
            }
            Fonts.FontDescriptor existing;
            existing = ((Fonts.FontDescriptor)(this.items[key]));
            bool replace;
            replace = true;
            if ((existing.Variant == Resources2.StringTable.GetLiteral(12050)) && (value != Resources2.StringTable.GetLiteral(12050))) {
                replace = false;
            }
            else {
                replace = priority >= existing.Order;
            }
            if (replace) {
                this.items[key] = new Fonts.FontDescriptor(key, attribute, value, priority);
            }
        }


        public bool Contains(string key) {
            return this.items.ContainsKey(key);
        }

        /// <summary>
        /// The pattern is built once per process and shared by all parses.
        /// </summary>
        static ValueCollection() {
            attributePattern = new Regex(Resources2.StringTable.GetLiteral(12094));
        }
    }
}
