/*
 * Holds a named set of colors: back, group background, fore, row and selection colors. Each one is
 * a plain get/set property with no validation or change notification. Fields that are never
 * assigned remain Color.Empty.
 */
namespace ZaldaLio.Common {
	using System.Drawing;

	public class Style
	{
		private Color _backcolor;

		private Color _backgroupcolor;

		private Color _forecolor;

		private Color _rowcolor;

		private Color _selectbackcolor;

		private Color _selectforecolor;

		private string _SkinName;

		public Color BackColor
		{
			get => _backcolor;
			set => _backcolor=value;
		}

		public Color BackGroupColor
		{
			get => _backgroupcolor;
			set => _backgroupcolor=value;
		}

		public Color ForeCoor
		{
			get => _forecolor;
			set => _forecolor=value;
		}

		public Color RowColor
		{
			get => _rowcolor;
			set => _rowcolor=value;
		}

		public Color SelectBackColor
		{
			get => _selectbackcolor;
			set => _selectbackcolor=value;
		}

		public Color SelectForeColor
		{
			get => _selectforecolor;
			set => _selectforecolor=value;
		}

		public string SkinName
		{
			get => _SkinName;
			set => _SkinName=value;
		}
	}
}
