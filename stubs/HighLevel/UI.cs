// Stand-in for the PSM SDK's UI toolkit (Sce.PlayStation.HighLevel.UI), which can't be had here.
// Nothing is drawn: whenever what the shown scene would show changes, Render prints one line, the scene's
// class name, then each visible widget's name with its text (or the bar's progress). A visible button fires
// its ButtonAction when a touch that went down inside it is lifted inside it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;

namespace Sce.PlayStation.HighLevel.UI
{
	public enum LayoutOrientation { Horizontal, Vertical }
	public enum ButtonStyle { Custom }

	[Flags]
	public enum Anchors { None = 0, Top = 1, Bottom = 2, Height = 4, Left = 8, Right = 16, Width = 32 }

	public struct UIColor
	{
		public float R, G, B, A;

		public UIColor(float R, float G, float B, float A)
		{
			this.R = R;
			this.G = G;
			this.B = B;
			this.A = A;
		}
	}

	public class UIFont
	{
		public UIFont(FontAlias Alias, int Size, FontStyle Style) { }
	}

	public struct NinePatchMargin
	{
		public NinePatchMargin(int Left, int Top, int Right, int Bottom) { }
	}

	public class ImageAsset
	{
		public byte[] Data;

		public ImageAsset(string FileName)
		{
			Data = File.ReadAllBytes(FileName);
		}
	}

	public class CustomButtonImageSettings
	{
		public ImageAsset BackgroundNormalImage;
		public ImageAsset BackgroundPressedImage;
		public ImageAsset BackgroundDisabledImage;
		public NinePatchMargin BackgroundNinePatchMargin;
	}

	public class TouchEventArgs : EventArgs
	{
	}

	public class Widget
	{
		public string Name;
		public bool Visible = true;
		public float X, Y, Width, Height;
		public Anchors Anchors;

		private List<Widget> m_Children = new List<Widget>();
		public IEnumerable<Widget> Children { get { return m_Children; } }

		public void SetPosition(float X, float Y)
		{
			this.X = X;
			this.Y = Y;
		}

		public void SetSize(float Width, float Height)
		{
			this.Width = Width;
			this.Height = Height;
		}

		public void AddChildLast(Widget Child) { m_Children.Add(Child); }

		internal virtual string Shown() { return ""; }

		protected static string Quote(string Text) { return "\"" + (Text ?? "").Replace("\n", " | ") + "\""; }
	}

	public class Button : Widget
	{
		public string Text;
		public UIColor TextColor;
		public UIFont TextFont;
		public ButtonStyle Style;
		public CustomButtonImageSettings CustomImage;

		public event EventHandler<TouchEventArgs> ButtonAction;

		internal void Press()
		{
			if (ButtonAction != null) ButtonAction(this, new TouchEventArgs());
		}

		internal override string Shown() { return Quote(Text); }
	}

	public class Label : Widget
	{
		public string Text;

		internal override string Shown() { return Quote(Text); }
	}

	public class EditableText : Widget
	{
		public string Text;

		internal override string Shown() { return Quote(Text); }
	}

	public class ProgressBar : Widget
	{
		public float Progress;

		internal override string Shown() { return Math.Clamp(Progress, 0.0f, 1.0f).ToString("0.##", CultureInfo.InvariantCulture); }
	}

	public class Scene
	{
		public Widget RootWidget = new Widget();
		public float DesignWidth;
		public float DesignHeight;
	}

	public static class UISystem
	{
		private static Scene s_Scene;
		private static Button s_Pressed;
		private static string s_Printed;

		/// <summary>
		/// Does nothing in this stub, while the SDK's sets up UI rendering on the given context;
		/// here SetScene alone must come before Update, Render or SetText, which all read s_Scene.
		/// </summary>
		public static void Initialize(GraphicsContext Graphics) { }

		public static void SetScene(Scene Scene) { s_Scene = Scene; }

		public static void Update(List<TouchData> Touches)
		{
			foreach (TouchData Data in Touches)
			{
				Button Hit = ButtonAt((Data.X + 0.5f) * s_Scene.DesignWidth, (Data.Y + 0.5f) * s_Scene.DesignHeight);

				if (Data.Status == TouchStatus.Down)
				{
					s_Pressed = Hit;
				}
				else if (Data.Status == TouchStatus.Up)
				{
					Button Pressed = s_Pressed;
					s_Pressed = null;
					if (Pressed != null && Pressed == Hit) Pressed.Press();
				}
			}
		}

		public static void Render()
		{
			string Line = "ui: " + s_Scene.GetType().Name;
			// Only direct children of RootWidget are listed and nested widgets are skipped,
			// whereas the SDK draws the whole widget tree.
			foreach (Widget Child in s_Scene.RootWidget.Children)
			{
				if (Child.Visible) Line += " " + Child.Name + " " + Child.Shown();
			}

			if (Line != s_Printed) Console.WriteLine(Line);
			s_Printed = Line;
		}

		// what the on-screen keyboard does for the "text" input line
		internal static bool SetText(string Name, string Words)
		{
			foreach (Widget Child in s_Scene.RootWidget.Children)
			{
				EditableText Text = Child as EditableText;
				if (Text != null && Text.Name == Name)
				{
					Text.Text = Words;
					return true;
				}
			}
			return false;
		}

		private static Button ButtonAt(float X, float Y)
		{
			// Only direct children of RootWidget are hit-tested, and where buttons overlap the
			// first one added wins, whereas the SDK's UISystem searches the whole widget tree.
			foreach (Widget Child in s_Scene.RootWidget.Children)
			{
				Button Candidate = Child as Button;
				if (Candidate != null && Candidate.Visible && X >= Child.X && X < Child.X + Child.Width && Y >= Child.Y && Y < Child.Y + Child.Height) return Candidate;
			}
			return null;
		}
	}
}
