using System.Collections.Generic;

namespace alviVia {
	/// <summary>
	/// One filter of XmlFilterProcessor (sync twin of the async JLe): an XPath matched against the
	/// open elements (BBh) while a document streams through. "/" or "" matches everything; "/a/b[2]"
	/// is followed step by step from the root (j is told each new element with its parent); "@id='x'"
	/// matches an element by an attribute; "name" or "name[@a='v']" matches any element so named.
	/// Steps: "name", "*", "prefix:name", "name[2]", "[2]", "name[@attr]", "name[@attr='v']".
	/// </summary>
	internal sealed class BBf {
		private int mode;
		private string expression = "";
		private Step single = new Step();
		private readonly List<Step> steps = new List<Step>();
		private readonly List<State> states = new List<State>();

		/// <summary>The filter's XPath.</summary>
		public string P() {
			return expression;
		}

		/// <summary>Sets the XPath; 0 when it is well formed, else an error number.</summary>
		public int E(string path) {
			mode = 0;
			single = new Step();
			steps.Clear();
			states.Clear();
			expression = path ?? "";
			string trimmed = expression.Trim();
			int result = 0;
			if (trimmed.Length == 0 || trimmed == "/") {
				mode = 3;
			} else if (trimmed.StartsWith("@")) {
				result = single.Parse(trimmed);
			} else if (trimmed.StartsWith("/")) {
				foreach (string part in trimmed.Split('/')) {
					if (part.Trim().Length == 0) continue;
					Step step = new Step();
					result = step.Parse(part);
					if (result != 0) return result;
					steps.Add(step);
				}
				mode = 2;
			} else {
				result = single.Parse(trimmed);
				if (single.HasAttribute || single.HasPosition) result = 1;
				if (result == 0) mode = 1;
			}
			return result;
		}

		/// <summary>Whether the element (just opened) is the one the filter selects.</summary>
		public bool X(BBh node) {
			if (mode == 3) return true;
			if (mode == 0) return single.MatchesAttribute(node);
			if (mode == 1) return single.MatchesName(node);
			if (mode != 2 || states.Count == 0) return false;
			State state = states[states.Count - 1];
			if (state.current == null) return state.step >= steps.Count;
			Step step = steps[state.step];
			if (!state.Matches(node, step)) return false;
			if (state.step == steps.Count - 1) return true;
			State next = new State { start = node, step = state.step + 1 };
			if (steps.Count > state.step + 1) next.nextName = steps[state.step + 1].name;
			states.Add(next);
			return false;
		}

		/// <summary>Follows a new element (parent null for the root).</summary>
		public void j(BBh parent, BBh node) {
			if (mode != 2) return;
			if (parent == null) {
				states.Clear();
				State state = new State { start = node };
				Step first = steps[0];
				bool matched = false;
				if (first.HasAttribute || first.HasPosition) {
					state.step = 0;
					matched = true;
				} else if (first.MatchesName(node)) {
					state.step = 1;
					matched = true;
				}
				if (matched && steps.Count > state.step) state.nextName = steps[state.step].name;
				if (matched) states.Add(state);
				return;
			}
			for (int i = 0; i < states.Count; i++) {
				if (!ReferenceEquals(states[i].start, parent)) continue;
				states[i].Visit(node);
				states.RemoveRange(i + 1, states.Count - i - 1);
			}
		}

		private static bool NameIs(BBh node, string name) {
			string nodeName = node.o();
			if (name == "*" || nodeName == name) return true;
			int colon = nodeName.IndexOf(':');
			return colon >= 0 && name.IndexOf(':') < 0 && nodeName.Substring(colon + 1) == name;
		}

		private sealed class State {
			public BBh start, current;
			public int step = -1, visits, matches;
			public string nextName = "";

			public void Visit(BBh node) {
				current = node;
				visits++;
				if (nextName.Length > 0 && NameIs(node, nextName)) matches++;
			}

			public bool Matches(BBh node, Step step) {
				if (!ReferenceEquals(current, node)) return false;
				if (step.name.Length > 0 && !NameIs(node, step.name)) return false;
				if (step.HasPosition && (step.name.Length > 0 ? matches : visits) != step.position) return false;
				return step.MatchesAttribute(node);
			}
		}

		private sealed class Step {
			public string name = "";
			public int position;
			public string attribute, value;
			public bool HasPosition { get { return position > 0; } }
			public bool HasAttribute { get { return attribute != null; } }

			public int Parse(string step) {
				string text = step.Trim();
				if (text.Length == 0) return 1;
				if (text[0] == '@') return ParseAttribute(text.Substring(1));
				int open = text.IndexOf('[');
				if (open < 0) {
					name = text;
					return 0;
				}
				if (!text.EndsWith("]")) return 1;
				name = text.Substring(0, open).Trim();
				string predicate = text.Substring(open + 1, text.Length - open - 2).Trim();
				if (predicate.StartsWith("@")) return ParseAttribute(predicate.Substring(1));
				return int.TryParse(predicate, out position) && position > 0 ? 0 : 1;
			}

			private int ParseAttribute(string text) {
				int equals = text.IndexOf('=');
				attribute = (equals < 0 ? text : text.Substring(0, equals)).Trim();
				if (equals >= 0) value = text.Substring(equals + 1).Trim().Trim('\'', '"');
				return attribute.Length == 0 ? 1 : 0;
			}

			public bool MatchesName(BBh node) {
				return name.Length == 0 || NameIs(node, name);
			}

			public bool MatchesAttribute(BBh node) {
				if (attribute == null) return true;
				edM found = new edM();
				if (!node.n(attribute, found) && !node.w(attribute, found)) return false;
				return value == null || found.j() == value;
			}
		}
	}
}
