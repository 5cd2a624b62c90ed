/*
 * Maps alternative words to target keywords read from an XML file, so free-text input can be
 * turned into a known keyword. LoadKeywords must run first to fill the dictionary.
 * SearchForKeywords then compares the whole input, ignoring case, with every alternative word.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace SpinnakerNET.GUI.WPFControls
{
    class KeywordDictionary
    {
        private XElement _xmlRoot = null;

        /// <summary>
        /// Relative path, so it is resolved against the process's current working directory when
        /// LoadKeywords runs.
        /// </summary>
        private string _path = @"keywords.xml";
        public string Path
        {
            get { return _path; }
            set { _path = value; }
        }

        private Dictionary<string, List<string>> _dictionary = new Dictionary<string, List<string>>();

        public string SearchForKeywords(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
                return string.Empty;

            bool found = false;
            string result = "";
            // The break leaves only the inner loop, so if the same word is listed under several
            // keys, the last matching key visited is returned.
            foreach (KeyValuePair<string, List<string>> item in _dictionary)
            {
                foreach (string alternativeWords in item.Value)
                {
                    if (input.ToLower() == alternativeWords.ToLower())
                    {
                        found = true;
                        result = item.Key;
                        break;
                    }
                }
            }

            if (found)
            {
                return result;
            }
            else
            {
                return string.Empty;
            }
        }

        public void LoadKeywords()
        {
            if (File.Exists(_path))
            {
                // Clearing happens before parsing. A Keyword element without a Target attribute,
                // or a repeated Target (Dictionary.Add throws), therefore leaves the dictionary
                // partly filled.
                _dictionary.Clear();
                _xmlRoot = XElement.Load(_path);
                foreach (XElement keywordSet in _xmlRoot.Elements("Keyword"))
                {
                    string key = keywordSet.Attribute("Target").Value;
                    List<string> values = new List<string>();
                    foreach (XElement value in keywordSet.Elements())
                    {
                        values.Add(value.Value);
                    }
                    _dictionary.Add(key, values);
                }
            }
            else
            {
                throw new FileNotFoundException(string.Format("{0} can not be found!", _path));
            }
        }
    }
}
