using System.Collections.Generic;

namespace Torrira.Business.Respondents.Views {
    /// <summary>
    /// Or entries to key words filter
    /// </summary>
    public class KeyWordFilter_OrEntrie : System.Collections.ArrayList {
        /// <summary>
        /// Text user-defined string
        /// </summary>
        public string Text {
            get {
                return this.ToString();
            }
        }

        /// <summary>
        /// Convert the entries to readable string
        /// </summary>
        /// <returns></returns>
        public override string ToString() {
            string retVal = string.Empty;
            foreach(string s in this) {
                retVal += s + " ##Global_OR## ";
            }

            // Strips the separator after the last entry. For example, "a" and "b" give "a
            // ##Global_OR## b". An empty list gives an empty string.
            if(retVal.LastIndexOf(" ##Global_OR## ") != -1)
                retVal = retVal.Substring(0, retVal.Length - " ##Global_OR## ".Length);

            return retVal;
        }

        /// <summary>
        /// Get list of key words
        /// </summary>
        public List<string> KeyWords {
            get {
                List<string> words = new List<string>();
                foreach(string word in this) {
                    words.Add(word);
                }
                return words;
            }
        }
    }

    /// <summary>
    /// Key words filter
    /// </summary>
    public class KeyWordFilter : System.Collections.ArrayList {
        /// <summary>
        /// Convert the keyword filters to sql filer
        /// </summary>
        /// <param name="_textFieldName"></param>
        /// <returns></returns>
        public string ToSqlFilter(string _textFieldName) {
            System.Text.StringBuilder retVal = new System.Text.StringBuilder();

            foreach(KeyWordFilter_OrEntrie orEntries in this) {
                if(orEntries.Count > 0)
                    retVal.Append("(");

                foreach(string keyWord in orEntries) {
                    // Each keyword becomes a substring match inside an N'...' literal, so single
                    // quotes are doubled. For example, field t with "a" and "b" gives "(t like
                    // N'%a%' OR t like N'%b%')".
                    retVal.Append(_textFieldName + " like N'%" + keyWord.Trim().Replace("'", "''") + "%' OR ");
                }

                // Drops the " OR " after the last keyword of this group.
                if(orEntries.Count > 0 && retVal.Length > 4) // " OR "
                    retVal.Remove(retVal.Length - 4, 4);

                if(orEntries.Count > 0)
                    retVal.Append(") AND ");
            }

            // Groups are joined with AND, so the " AND " after the last group is removed. An empty
            // filter, or one whose groups are all empty, returns an empty string.
            if(retVal.Length > 5) // " AND "
                retVal.Remove(retVal.Length - 5, 5);

            return retVal.ToString();
        }

        /// <summary>
        /// key words list in readable format
        /// </summary>
        /// <returns></returns>
        public new string ToString() {
            System.Text.StringBuilder retVal = new System.Text.StringBuilder();

            foreach(KeyWordFilter_OrEntrie orEntries in this) {
                // The AND marker goes only between groups. An empty group still prints as "()".
                if(retVal.Length > 0)
                    retVal.AppendLine("##Global_AND##");

                retVal.AppendLine($"({string.Join(" ##Global_OR## ", orEntries.KeyWords.ToArray())})");
            }

            return retVal.ToString();
        }
    }
}
