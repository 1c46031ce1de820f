/*
 * Maintains the search index in searchtable, where each row is keyed by a type and up to three
 * keys. Writes are posted as ModifyMessages, with an empty note id except in InsertRequest, while
 * searches read synchronously. A search normalises the word with Ngram.Sentence and turns it into
 * space-separated tokens with Ngram.ConvForSearch. It then fetches candidate rows by the words
 * column and filters them in memory against each row's sentence column.
 */
namespace Sharp.RenbeTix.SHPenDataAccess
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Text;

    
    internal class TextSearchDao : BaseDao
    {
        /// <summary>
        /// Fraction of search tokens that must occur in a row's sentence for the row to be kept:
        /// here at least half.
        /// </summary>
        private static double TEXT_SERCH_HIT_PERCENTAGE = 0.5;
        public TextSearchDao(string path) : base(path, 6L)
        {
        }

        protected override void Compatible(long previous, long current)
        {
            DataUtility.CompatibleSearchData(DatabasePath, previous, current);
        }

        public void Create()
        {
            var Command = GetCreateQuery(string.Empty, DatabasePath, "searchtable", TextSearch.Colums, true);
            SyncDataController.Create(DatabasePath, Command);
        }

        public void Insert(TextSearch data)
        {
            var proper = data.ToDb();
            var Query = new Collection<RequestQuery>();
            Query.Add(GetInsertQuery("searchtable", proper));
            AsyncDataController.PostMessage(new ModifyMessage(string.Empty,DatabasePath, Query));
        }

        /// <summary>
        /// Together with InsertRequest, this lets a caller batch many index inserts into a single
        /// ModifyMessage.
        /// </summary>
        public static RequestQuery GetInsertRequest(TextSearch data)
        {
            var proper = data.ToDb();
            return GetInsertQuery("searchtable", proper);
        }
        /// <summary>
        /// The collection itself goes into the message, so requests merged in by
        /// ModifyMessage.Adjust are appended to it.
        /// </summary>
        public void InsertRequest(Collection<RequestQuery> requests, string noteId = null)
        {
            AsyncDataController.PostMessage(new ModifyMessage(noteId, DatabasePath, requests));
        }
        public void Update(TextSearch data, TextSearch.Selector[] selectors)
        {
            var values = data.ToDb(selectors);
            var where = GetWhereCondition(data.Type, data.Key1, data.Key2, data.Key3);
            var querys = new Collection<RequestQuery>();
            querys.Add(GetUpdateQuery("searchtable", values, where));
            AsyncDataController.PostMessage(new ModifyMessage(string.Empty, DatabasePath, querys));
        }
        /// <summary>
        /// Posts a delete on searchtable with a null where condition and no notification.
        /// </summary>
        public void DeleteAll()
        {
            var querys = new Collection<RequestQuery>();
            querys.Add(GetDeleteQuery("searchtable", null));
            AsyncDataController.PostMessage(new ModifyMessage(string.Empty, DatabasePath, querys));
        }

        /// <summary>
        /// When query is given, the delete is only appended to it for the caller to post. The keys
        /// narrow the match as in GetWhereCondition.
        /// </summary>
        public void Delete(int type, string key1 = null, string key2 = null, string key3 = null , Collection<RequestQuery> query = null)
        {
            var where = GetWhereCondition(type, key1, key2, key3);
            if (query != null)
            {
                query.Add(GetDeleteQuery("searchtable", @where));
                return;
            }
            var querys = new Collection<RequestQuery>();
            querys.Add(GetDeleteQuery("searchtable", @where));
            AsyncDataController.PostMessage(new ModifyMessage(string.Empty, DatabasePath, querys));
        }

        /// <summary>
        /// Applies no type filter, so rows of every type are candidates.
        /// </summary>
        public Collection<TextSearch> SearchAll(String searchWord)
        {
            return ExecuteSearch(DatabasePath, searchWord);
        }

        public Collection<TextSearch> SearchNoteTitle(String searchWord)
        {
            // The type codes used by these searches are 1 for SearchNoteTitle, 2 for
            // SearchTextInput and 3 for SearchInkAnalysis.
            var where = GetWhereCondition(1);
            return ExecuteSearch(DatabasePath, searchWord, where);
        }

        public Collection<TextSearch> SearchTextInput(String searchWord, String noteid = null, String pageid = null)
        {
            var where = GetWhereCondition(2, noteid, pageid);
            return ExecuteSearch(DatabasePath, searchWord, where);
        }

        public Collection<TextSearch> SearchInkAnalysis(String searchWord, String noteid = null, String pageid = null)
        {
            var where = GetWhereCondition(3, noteid, pageid);
            return ExecuteSearch(DatabasePath, searchWord, where);
        }

        /// <summary>
        /// Keys are nested: key2 counts only if key1 is set, and key3 only if key2 is set. Example:
        /// (2, null, "p1") yields only type = 2, so a page id given without a note id does not
        /// narrow the search.
        /// </summary>
        private Dictionary<String, Object> GetWhereCondition(int type, string key1 = null, string key2 = null, string key3 = null)
        {
            var where = new Dictionary<String, Object>();
            where.Add(TextSearch.Selector.type.ToString(), type);
            if (!String.IsNullOrWhiteSpace(key1))
            {
                where.Add(TextSearch.Selector.key1.ToString(), key1);
                if (!String.IsNullOrWhiteSpace(key2))
                {
                    where.Add(TextSearch.Selector.key2.ToString(), key2);
                    if (!String.IsNullOrWhiteSpace(key3))
                    {
                        where.Add(TextSearch.Selector.key3.ToString(), key3);
                    }
                }
            }
            return where;
        }

        private Collection<TextSearch> ExecuteSearch(string path, String searchWord, Dictionary<String, Object> whereParam = null)
        {
            var select = Enum.GetNames(typeof(TextSearch.Selector));
            // searchWord is replaced with its normalised form, and the later Length and Contains
            // checks use that form.
            searchWord = Ngram.Sentence(searchWord);
            var conv = Ngram.ConvForSearch(searchWord);
            var convArray = new Collection<String>(conv.Split(' ').ToList<String>());
            var candidates = new Collection<TextSearch>();
            using (var access = new SyncDataController(path))
            {
                var Query = GetSearchQuery(("searchtable"), select, TextSearch.Selector.words.ToString(), conv, whereParam);
                // The SQL query narrows rows by the words column. The loop below decides which of
                // those rows are returned.
                foreach (var searchData in access.DataReader(Query.Query, Query.Condition))
                {
                    var searchData1 = searchData.GetString(searchData.GetOrdinal(TextSearch.Selector.sentence.ToString()));
                    var hit = 0;
                    foreach (var array in convArray)
                    {
                        // Counts how many of the search tokens occur in this row's sentence. Each
                        // token is counted once, however often it appears.
                        hit += (searchData1.Contains(array) ? 1 : 0);
                    }
                    // Example: if ConvForSearch gives three tokens and the sentence contains two
                    // of them, 2/3 ≈ 0.67 ≥ 0.5 and the row is kept. With only one token found,
                    // 0.33 drops the row unless the sentence contains the whole normalised word. A
                    // one-character word keeps every candidate.
                    if (searchWord.Length == 1 || searchData1.Contains(searchWord) || ((double)hit / (double)convArray.Count) >= TEXT_SERCH_HIT_PERCENTAGE)
                    {
                        candidates.Add(new TextSearch(searchData));
                    }
                }
            }
            return candidates;
        }
    }
}
