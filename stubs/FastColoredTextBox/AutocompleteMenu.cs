// Stand-in for FastColoredTextBox (stubs/FastColoredTextBox): the autocomplete list of the text
// box, written from the calls of 011's text editors.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace FastColoredTextBoxNS
{
	/// <summary>
	/// The autocomplete list of a text box. When a typed word fragment reaches MinFragmentLength
	/// (or on Ctrl+Space), after AppearInterval ms it asks RequestItemsData for the fragment, then
	/// lists the items starting with it below the caret. Up/Down choose, Enter/Tab or a double
	/// click replace the fragment with the item's text, Escape closes.
	/// </summary>
	public class AutocompleteMenu : IDisposable
	{
		readonly FastColoredTextBox tb;
		readonly Timer timer = new Timer();

		public AutocompleteMenu(FastColoredTextBox tb)
		{
			this.tb = tb;
			tb.autocompleteMenu = this;
			Items = new AutocompleteListView(this);
			tb.Controls.Add(Items);
			AppearInterval = 500;
			MinFragmentLength = 2;
			timer.Tick += (s, e) => Show(false);
		}

		/// <summary>The list shown, with the items it chooses from.</summary>
		public AutocompleteListView Items { get; private set; }

		/// <summary>Milliseconds from the last typed character to the list's appearance.</summary>
		public int AppearInterval
		{
			get { return timer.Interval; }
			set { timer.Interval = Math.Max(1, value); }
		}

		/// <summary>The fragment length from which typing opens the list.</summary>
		public int MinFragmentLength { get; set; }

		public bool Visible
		{
			get { return Items.Visible; }
		}

		/// <summary>Asked for the items of the fragment text before the list opens; the base keeps the items already set.</summary>
		public virtual void RequestItemsData(string text)
		{
		}

		/// <summary>Opens the list for the fragment before the caret; unforced, not for a short fragment nor in a comment.</summary>
		public void Show(bool forced)
		{
			timer.Stop();
			Range fragment = GetFragment();
			string text = fragment.Text;
			if (tb.ReadOnly || (!forced && (text.Length < MinFragmentLength || tb.IsInComment(fragment.End))))
			{
				Close();
				return;
			}
			RequestItemsData(text);
			if (Items.Filter(text) == 0)
			{
				Close();
				return;
			}
			Point p = tb.PlaceToPoint(fragment.Start);
			Items.Location = new Point(p.X, p.Y + tb.CharHeight);
			Items.Visible = true;
			Items.BringToFront();
		}

		public void Close()
		{
			timer.Stop();
			Items.Visible = false;
		}

		/// <summary>Called by the text box after a character is typed or deleted.</summary>
		internal void OnTextTyped()
		{
			string text = GetFragment().Text;
			timer.Stop();
			if (Items.Visible)
			{
				if (text.Length > 0)
					Show(true);
				else
					Close();
			}
			else if (text.Length >= Math.Max(1, MinFragmentLength))
				timer.Start();
		}

		/// <summary>Handles the text box's keys meant for the list; true when the key is used.</summary>
		internal bool ProcessKey(Keys keyData)
		{
			if (keyData == (Keys.Control | Keys.Space))
			{
				Show(true);
				return true;
			}
			if (!Items.Visible)
				return false;
			switch (keyData)
			{
				case Keys.Up:
				case Keys.Down:
				case Keys.PageUp:
				case Keys.PageDown:
					int step = keyData == Keys.Up ? -1 : keyData == Keys.Down ? 1 : keyData == Keys.PageUp ? -10 : 10;
					Items.SelectedIndex = Math.Max(0, Math.Min(Items.Items.Count - 1, Items.SelectedIndex + step));
					return true;
				case Keys.Enter:
				case Keys.Tab:
					Apply();
					return true;
				case Keys.Escape:
					Close();
					return true;
			}
			return false;
		}

		/// <summary>Replaces the fragment before the caret with the chosen item's text.</summary>
		internal void Apply()
		{
			AutocompleteItem item = Items.SelectedItem as AutocompleteItem;
			Close();
			if (item == null)
				return;
			tb.Selection = GetFragment();
			tb.InsertText(item.Text);
			tb.Focus();
		}

		/// <summary>The word characters before the caret.</summary>
		Range GetFragment()
		{
			Place caret = tb.Selection.Start;
			string line = tb.GetLineText(caret.iLine);
			int i = caret.iChar;
			while (i > 0 && (char.IsLetterOrDigit(line[i - 1]) || line[i - 1] == '_'))
				i--;
			return new Range(tb, new Place(i, caret.iLine), caret);
		}

		public void Dispose()
		{
			timer.Dispose();
			Items.Dispose();
		}
	}

	/// <summary>The list box of the autocomplete menu: its items, each drawn with its image from ImageList.</summary>
	public class AutocompleteListView : ListBox
	{
		readonly List<AutocompleteItem> source = new List<AutocompleteItem>();

		internal AutocompleteListView(AutocompleteMenu menu)
		{
			Visible = false;
			TabStop = false;
			IntegralHeight = false;
			DrawMode = DrawMode.OwnerDrawFixed;
			ItemHeight = Math.Max(18, Font.Height + 2);
			Width = 250;
			DoubleClick += (s, e) => menu.Apply();
		}

		/// <summary>The images the items' ImageIndex points into.</summary>
		public ImageList ImageList { get; set; }

		/// <summary>Sets the items the list chooses from.</summary>
		public void SetAutocompleteItems(IEnumerable<AutocompleteItem> items)
		{
			source.Clear();
			if (items != null)
				source.AddRange(items);
		}

		/// <summary>Lists the items matching fragment, selects the first and returns their count.</summary>
		internal int Filter(string fragment)
		{
			BeginUpdate();
			Items.Clear();
			foreach (AutocompleteItem item in source)
				if (item.Compare(fragment))
					Items.Add(item);
			if (Items.Count > 0)
				SelectedIndex = 0;
			EndUpdate();
			Height = Math.Max(1, Math.Min(Items.Count, 10)) * ItemHeight + 4;
			return Items.Count;
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			e.DrawBackground();
			if (e.Index < 0)
				return;
			AutocompleteItem item = (AutocompleteItem)Items[e.Index];
			int x = e.Bounds.X + 2;
			if (ImageList != null)
			{
				if (item.ImageIndex >= 0 && item.ImageIndex < ImageList.Images.Count)
					ImageList.Draw(e.Graphics, x, e.Bounds.Y + 1, item.ImageIndex);
				x += ImageList.ImageSize.Width + 2;
			}
			using (Brush brush = new SolidBrush(e.ForeColor))
				e.Graphics.DrawString(item.ToString(), e.Font, brush, x, e.Bounds.Y + 2);
		}
	}

	/// <summary>An entry of the autocomplete list: Text replaces the fragment, MenuText (or Text) is shown.</summary>
	public class AutocompleteItem
	{
		public AutocompleteItem()
		{
			ImageIndex = -1;
		}

		public AutocompleteItem(string text)
			: this(text, -1)
		{
		}

		public AutocompleteItem(string text, int imageIndex)
			: this(text, imageIndex, null)
		{
		}

		public AutocompleteItem(string text, int imageIndex, string menuText)
		{
			Text = text;
			ImageIndex = imageIndex;
			MenuText = menuText;
		}

		public string Text { get; set; }
		public int ImageIndex { get; set; }
		public string MenuText { get; set; }
		public object Tag { get; set; }

		/// <summary>True when the item is listed for fragment: its Text starts with it, case aside.</summary>
		public virtual bool Compare(string fragment)
		{
			return Text != null && Text.StartsWith(fragment, StringComparison.OrdinalIgnoreCase);
		}

		public override string ToString()
		{
			return MenuText ?? Text;
		}
	}
}
