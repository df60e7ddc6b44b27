using System.Collections.Generic;

namespace DrabeRiaSharp.text.pdf {
    /**
     * Default provider of resources. All operations on this class assume that key is a not null
     * PdfName, and will produce an exception otherwise.
     */
    public class PdfResourceDictionary : PdfDictionary {

        /// <summary>
        /// Index 0 is the bottom of the stack; the last element is the most recently pushed
        /// dictionary and is searched first.
        /// </summary>
        private List<PdfDictionary> _resourceStack = new List<PdfDictionary>();

        /**
         * Push a new resource dictionary to the stack. Subsequent resolutions proceed as follows:<p>
         * Last in First Out.
         * 
         * @param resources
         */
        public void Push(PdfDictionary resources) {
            _resourceStack.Add(resources);
        }

        /**
         * Pop the last pushed resource dictionary off the stack.
         */
        public void Pop() {
            // Throws ArgumentOutOfRangeException when nothing has been pushed, so every Pop must
            // match an earlier Push.
            _resourceStack.RemoveAt(_resourceStack.Count - 1);
        }

        /**
         * Clear out and invalide this provider.
         */
        public void Clear() {
            _resourceStack.Clear();
        }

        /**
         * Return the direct object from the pushed resource dictionaries, last pushed first. If none
         * of them holds the key, the lookup falls back to this dictionary itself.
         * 
         * @see PdfDictionary#GetDirectObject(PdfName)
         */
        public override PdfObject GetDirectObject(PdfName key) {
            // Walks from newest to oldest, so a key in a later pushed dictionary shadows the same
            // key in earlier ones.
            for (int i = _resourceStack.Count - 1; i >= 0; i--) {
                PdfDictionary resources = _resourceStack[i];
                // Null entries may be pushed; they are skipped rather than failing the lookup.
                if (resources != null) {
                    PdfObject ob = resources.GetDirectObject(key);
                    if (ob != null) {
                        return ob;
                    }
                }
            }
            // Reached only when no pushed dictionary holds the key.
            return base.GetDirectObject(key);
        }
    }
}
