// Stand-in for the Unity engine: the UI widgets the game uses (Text, InputField, Button), each
// with a rect in screen space (origin top-left) standing for its RectTransform.
namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public Rect rect;
		public string text { get; set; } = "";
	}

	public class InputField : MonoBehaviour
	{
		public Rect rect;
		private string content = "";
		private int limit;
		private bool allSelected;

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
		public void ActivateInputField() { focused = this; allSelected = true; }
		public void Select() { focused = this; allSelected = true; }

		/// <summary>For the host: appends typed text; '\b' deletes the last character. Text selected
		/// on focus (as Unity does) is replaced by the first key.</summary>
		public void Type(string s)
		{
			if (string.IsNullOrEmpty(s))
				return;
			if (allSelected)
				content = "";
			allSelected = false;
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

	/// <summary>A tap released on the rect where it was pressed calls onClick.</summary>
	public class Button : MonoBehaviour
	{
		public Rect rect;
		public System.Action onClick;
		private bool pressed;

		private bool IsHit()
		{
			float x = Input.mousePosition.x / Screen.width, y = 1f - Input.mousePosition.y / Screen.height;
			return x >= rect.x && x <= rect.x + rect.width && y >= rect.y && y <= rect.y + rect.height;
		}

		private void Update()
		{
			if (Input.GetMouseButtonDown(0))
				pressed = IsHit();
			if (Input.GetMouseButtonUp(0) && pressed && IsHit())
			{
				pressed = false;
				onClick?.Invoke();
			}
		}
	}
}
