/*
 * Each test builds the same three-segment scheme in the constructor, which opens the Filter window
 * in select mode with the flow condition on. Tests type bounds into numeric fields and press OK,
 * then check the count label, the status messages and the Selected flag on segments. Dispose hides
 * the window so the next test's constructor reopens it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PRESENTATION;
using Xunit;
using ZENNEFEN;

namespace SVent.Tests
{
	/// <summary>Окно Фильтр: условия выделяют подходящие участки и сообщают их число.</summary>
	[Collection("App")]
	public class FilterTests : IDisposable
	{
		readonly MainForm form = App.Start();
		readonly Filter filter;
		List<string> status { get { return App.Messages; } }

		public FilterTests()
		{
			ElementParam panel = App.Field<ElementParam>(form, "elementParam");
			App.Messages.Clear();
			App.NewSystem(form);
			// вентилятор → 1.1 X → 2.1 Z и тройником 3.1 X от конца 1.1: Q 800, 300, 500
			App.Direction(panel, "bt_ApX");
			Segment first = (Segment)Chief.sVent.currentElement;
			App.Direction(panel, "bt_ApZ");
			App.Type(panel, "num_Q", "300");
			// Reselecting 1.1 and calling AffectNumber makes the next direction start branch 3.1
			// from the knot after 1.1 instead of continuing 2.1.
			Chief.sVent.SelectSegmentAndFresh(first);
			panel.AffectNumber();
			App.Direction(panel, "bt_ApX");
			App.Type(panel, "num_Q", "500");
			App.Call(form, "mnFilter_Click");
			filter = App.Field<Filter>(form, "filter");
			App.Field<RadioButton>(filter, "rbSelect").Checked = true;
			App.Field<CheckBox>(filter, "cbQ").Checked = true;
		}

		public void Dispose()
		{
			filter.Hide();
		}

		void Enter(string field, string text) { App.Field<SomeNumeric>(filter, field).NumericControl.Text = text; }
		void Run() { App.Field<Button>(filter, "btOk").PerformClick(); }
		/// <summary>
		/// Only the Selected bit of conditionType is tested, on subsegment 1 of segment n.
		/// </summary>
		bool Selected(int n) { return (Chief.sVent.FindSegmentByNum(n, 1).conditionType & ConditionType.Selected) != 0; }

		[Fact]
		public void FlowAndReach_SelectAndCountMatchingSegments()
		{
			// With a lower bound of 400, Q 800 (1.1) and Q 500 (3.1) pass and Q 300 (2.1) does
			// not, giving a count of 2.
			Enter("snQfrom", "400");
			Run();
			Assert.Equal("Найдено участков: 2", App.Field<Label>(filter, "lbResultCount").Text);
			Assert.Contains(status, m => m.StartsWith("В результате работы фильтра найдены участки с номерами: "));
			Assert.True(Selected(1) && Selected(3));
			Assert.False(Selected(2));

			// cbQ stays checked, so both conditions apply: 3.1 passes both, and 1.1 passes only
			// the flow bound.
			App.Field<CheckBox>(filter, "cbFar").Checked = true;
			Enter("snFarto", "1");                          // только концевые участки
			Run();
			Assert.Equal("Найдено участков: 1", App.Field<Label>(filter, "lbResultCount").Text);
			Assert.True(Selected(3));
			Assert.False(Selected(1));
		}

		[Fact]
		public void LetterInNumber_GivesOwnMessageAndSelectsNothing()
		{
			// Segment 1 (Q 800) would match a zero or empty lower bound, so it staying unselected
			// shows the bad text is not read as either.
			Enter("snQfrom", "1a");
			Run();
			Assert.Contains("Не распознается значение '1a' для <Q[м3/ч]>", status);
			Assert.False(Selected(1));
		}
	}
}
