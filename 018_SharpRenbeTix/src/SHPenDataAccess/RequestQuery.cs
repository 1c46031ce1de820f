/*
 * Read-only bundle produced by the BaseDao builders: the command kind, the SQL text, the condition
 * values whose keys match its @w_ placeholders, the set or insert values whose keys match its @
 * placeholders, and an optional completion target. Each field is set once in the constructor; any
 * of the dictionaries and the notification may be null.
 */
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenDataAccess.Types;
using System.Collections.Generic;

namespace Sharp.RenbeTix.SHPenDataAccess
{
    internal class RequestQuery // QueryとParameter値をまとめただけのクラス・・・可読性を上げたいだけ。
    {
        private CommandTypes command;
        private string query;
        private Dictionary<string, object> condition;
        private Dictionary<string, object> parameters;
        private INotifiable notification;

        public CommandTypes Command { get { return this.command; } }
        public string Query { get { return this.query; } }
        public Dictionary<string, object> Condition { get { return this.condition; } }
        public Dictionary<string, object> Parameters { get { return this.parameters; } }
        public INotifiable Notification { get { return this.notification; } }

        public RequestQuery(CommandTypes command, string query, Dictionary<string, object> condition = null, Dictionary<string, object> parameters = null, INotifiable notification = null)
        {
            this.command = command;
            this.query = query;
            this.condition = condition;
            this.parameters = parameters;
            this.notification = notification;
        }
    }
}
