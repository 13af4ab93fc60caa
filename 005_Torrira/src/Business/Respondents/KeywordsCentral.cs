/*
 * Builds a keyword table from open-end responses. On the first GetKeywords call, it runs the
 * stored query against the project database and feeds each non-empty "rpsopened" value to a
 * KeyWordsExtractor. It then caches that extractor, so later calls return the same Keywords
 * without querying again.
 */
using Torrira.Common.DataAccessLayer;
using Torrira.Data;
using Torrira.Data.OpenEnd;
using System;
using System.Collections;
using System.Data;
using System.Text;

namespace Torrira.Business.Respondents {
    [Serializable()]
    public class KeywordsCentral : BaseBusinessClass {
        private KeyWordsExtractor kwExtractor;
        private int projectId;
        private string keyWordsQry = "";

        public KeywordsCentral(string _keyWordsQry, int _projectId) {
            keyWordsQry = _keyWordsQry;
            projectId = _projectId;
        }
        public Hashtable GetKeywords() {
            try {
                if(kwExtractor == null) {
                    kwExtractor = new KeyWordsExtractor();

                    using(VxDataReader dr = GetKeyWordsDataReader()) {
                    kwExtractor.ResetKeywords();

                    string tmp;

                    while(dr.Read()) {
                        tmp = dr.GetString(dr.GetOrdinal("rpsopened"));
                        if(tmp != string.Empty) {
                            kwExtractor.ExtractKeyWords(tmp);
                        }
                    }
                    }
                }
                return kwExtractor.Keywords;
            }
            catch(Exception) {
                // Any failure discards the extractor, so the next call reruns the whole query
                // instead of reusing a partial table. This call returns null.
                kwExtractor = null;
                return null;
            }
        }

        private VxDataReader GetKeyWordsDataReader() {
            return CreateProjectDbClient(projectId).ExecuteReader(keyWordsQry);
        }
    }
}
