// Stand-in for Chillitom's ToStringBuilder (not served): lists the included members of an object
// as "Type{Name=value, ...}", one member per line when MultiLine is set.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Chillitom
{
    public class ToStringBuilder<T> where T : class
    {
        private readonly List<KeyValuePair<string, Func<T, object>>> _members = new List<KeyValuePair<string, Func<T, object>>>();
        private bool _multiLine;

        public ToStringBuilder<T> Include<TResult>(Expression<Func<T, TResult>> member)
        {
            var body = member.Body as MemberExpression;
            string name = body != null ? body.Member.Name : member.Body.ToString();
            Func<T, TResult> getter = member.Compile();
            _members.Add(new KeyValuePair<string, Func<T, object>>(name, o => getter(o)));
            return this;
        }

        public ToStringBuilder<T> MultiLine(bool multiLine)
        {
            _multiLine = multiLine;
            return this;
        }

        public ToStringBuilder<T> Compile()
        {
            return this;
        }

        public string Stringify(T target)
        {
            if (target == null)
            {
                return "null";
            }
            string separator = _multiLine ? "," + Environment.NewLine + "  " : ", ";
            string start = _multiLine ? "{" + Environment.NewLine + "  " : "{";
            string end = _multiLine ? Environment.NewLine + "}" : "}";
            return typeof(T).Name + start + string.Join(separator, _members.Select(m => m.Key + "=" + m.Value(target))) + end;
        }
    }
}
