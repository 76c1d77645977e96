// Stand-in for Microsoft Word and its interop assembly (Microsoft.Office.Interop.Word), which
// cannot be had here. Only the members DocGeneratorMS calls. A document holds one table of rows of
// cells with the text typed into them; OpenOld reads a tab-separated text file (if present) as that
// table, and SaveAs writes the rows back as tab-separated lines, so a filled specification can be read.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.Office.Interop.Word
{
	public enum WdUnits { wdCell = 12, wdLine = 5 }
	public enum WdMovementType { wdMove = 0 }
	public enum WdTextureIndex { wdTextureNone = 0 }
	public enum WdColor { wdColorWhite = 16777215, wdColorGray625 = 4210752 }
	public enum WdOpenFormat { wdOpenFormatAuto = 0 }
	public enum WdOriginalFormat { wdOriginalDocumentFormat = 1 }
	public enum WdSaveOptions { wdDoNotSaveChanges = 0 }
	public enum WdSaveFormat { wdFormatDocument = 0 }

	public class Application
	{
		public bool Visible;
		public Documents Documents;
		public Window ActiveWindow = new Window();
		public Application() { Documents = new Documents(this); }
	}

	public class Documents
	{
		private Application app;
		internal Documents(Application app) { this.app = app; }

		public _Document OpenOld(ref object FileName, ref object ConfirmConversions, ref object ReadOnly,
			ref object AddToRecentFiles, ref object PasswordDocument, ref object PasswordTemplate,
			ref object Revert, ref object WritePasswordDocument, ref object WritePasswordTemplate, ref object Format)
		{
			_Document doc = new _Document();
			Table table = new Table(app.ActiveWindow.Selection);
			string file = (string)FileName;
			if (File.Exists(file))
				foreach (string line in File.ReadAllLines(file))
					table.Rows.Append().Cells.texts.AddRange(line.Split('\t'));
			doc.Tables.Add(table);
			return doc;
		}
	}

	public class _Document
	{
		public TablesList Tables = new TablesList();

		public void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password,
			ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended,
			ref object EmbedTrueTypeFonts, ref object SaveNativePictureFormat, ref object SaveFormsData,
			ref object SaveAsAOCELetter, ref object Encoding, ref object InsertLineBreaks,
			ref object AllowSubstitutions, ref object LineEnding, ref object AddBiDiMarks)
		{
			File.WriteAllLines((string)FileName,
				Tables[1].Rows.list.Select(r => string.Join("\t", r.Cells.texts)));
		}
	}

	/// <summary>Word numbers tables from 1.</summary>
	public class TablesList : List<Table>
	{
		public new Table this[int index] { get { return base[index - 1]; } }
	}

	public class Table
	{
		public Rows Rows;
		internal Table(Selection selection) { Rows = new Rows(selection); }
	}

	public class Rows
	{
		internal List<Row> list = new List<Row>();
		private Selection selection;
		internal Rows(Selection selection) { this.selection = selection; }

		internal Row Append() { Row row = new Row(selection); list.Add(row); return row; }

		/// <summary>Rows are numbered from 1; a row past the end is made empty.</summary>
		public Row this[int index]
		{
			get { while (list.Count < index) Append(); return list[index - 1]; }
		}

		/// <summary>Inserts a new row before the given one.</summary>
		public Row Add(ref object BeforeRow)
		{
			Row row = new Row(selection);
			list.Insert(list.IndexOf((Row)BeforeRow), row);
			return row;
		}
	}

	public class Row
	{
		public Cells Cells;
		internal Row(Selection selection) { Cells = new Cells(selection); }
	}

	public class Cells
	{
		internal List<string> texts = new List<string>();
		private Selection selection;
		internal Cells(Selection selection) { this.selection = selection; }

		/// <summary>Cells are numbered from 1.</summary>
		public Cell this[int index]
		{
			get { while (texts.Count < index) texts.Add(""); return new Cell(this, index - 1, selection); }
		}

		internal void Append(int index, string text) { texts[index] += text; }
	}

	public class Cell
	{
		private Cells cells;
		private int index;
		private Selection selection;
		internal Cell(Cells cells, int index, Selection selection) { this.cells = cells; this.index = index; this.selection = selection; }

		public void Select() { selection.cell = this; }

		internal void Type(string text) { cells.Append(index, text); }
	}

	public class Window
	{
		public Selection Selection = new Selection();
	}

	public class Selection
	{
		internal Cell cell;
		public Shading Shading = new Shading();
		public Font Font = new Font();

		public void TypeText(string Text) { cell.Type(Text); }

		/// <summary>The text is always typed at the end of the cell.</summary>
		public int EndKey(ref object Unit, ref object Extend) { return 0; }
	}

	public class Shading { public WdColor BackgroundPatternColor; }

	public class Font { public WdColor Color; }
}
