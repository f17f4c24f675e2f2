/*
 * Plain tooltip data: a title, body text and any number of texture-and-caption pairs, each with an
 * optional tint that stays writable after construction.
 */
using UnityEngine;

namespace GameCore.UI
{
	public class TooltipInfo
	{
		public string Title { get; }
		public string Text { get; }
		public TooltipPair[] Pairs { get; }

		public TooltipInfo(string title, string text, params TooltipPair[] pairs)
		{
			this.Title = title;
			this.Text = text;
			this.Pairs = pairs;
		}
	}

	public class TooltipPair
	{
		public readonly Texture Texture;
		public Color? Tint;
		public readonly string Text;

		public TooltipPair(Texture texture, string text, Color? tint = null)
		{
			Texture = texture;
			Text = text;
			Tint = tint;
		}
	}
}
