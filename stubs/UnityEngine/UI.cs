// Stand-in for the Unity engine: the UI widgets the game uses (Text, InputField).
namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public string text { get; set; } = "";
	}

	public class InputField : MonoBehaviour
	{
		private string content = "";
		private int limit;

		/// <summary>The field that has the focus (the one the host types into), or null.</summary>
		public static InputField focused { get; private set; }

		public string text
		{
			get { return content; }
			set { content = Cut(value ?? ""); }
		}

		/// <summary>0 means no limit.</summary>
		public int characterLimit
		{
			get { return limit; }
			set
			{
				limit = value;
				content = Cut(content);
			}
		}

		public bool isFocused { get { return focused == this; } }
		public void ActivateInputField() { focused = this; }
		public void Select() { focused = this; }

		/// <summary>For the host: appends typed text; '\b' deletes the last character.</summary>
		public void Type(string s)
		{
			if (s == null)
				return;
			foreach (char c in s)
			{
				if (c == '\b')
				{
					if (content.Length > 0)
						content = content.Substring(0, content.Length - 1);
				}
				else
					content = Cut(content + c);
			}
		}

		internal static void ClearFocus() { focused = null; }
		private string Cut(string s) { return limit > 0 && s.Length > limit ? s.Substring(0, limit) : s; }
	}
}
