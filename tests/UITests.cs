/*
 * Tests how UI frames stack and how a unified message answers and closes. The constructor calls
 * TestSetup.NewGame, so each test starts with no objects and an empty settings store. StartUI
 * opens the menu from player data that marks the tutorial complete, then returns the UI.instance
 * singleton.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vellatix.Gui;
using Xunit;
using Object = UnityEngine.Object;

public class UITests
{
	public UITests()
	{
		TestSetup.NewGame();
	}

	static UI StartUI()
	{
		Play.Menu("{\"player\": {\"tutorialComplete\": 1}}");
		return UI.instance;
	}

	[Fact]
	public void ShowStacksTheFrameSendsItsShowAndBackShowsTheFrameBeneath()
	{
		var ui = StartUI();
		var info = Resources.Load<UIFrameInfo>("UI/Info");
		var terms = Resources.Load<UIFrameInfo>("UI/LegalTerms");
		var shown = new List<UIFrameInfo>();
		Action<UIFrameInfo> onShow = shown.Add;
		UIFrame.onShow += onShow;
		bool accepted = false;

		ui.Show(info);
		ui.Show(terms, new Action(() => accepted = true));
		// The shown frame is not on the stack: after two Shows only info is there, and
		// currentFrame.prev points back to it.
		Assert.Equal(new[] { info }, ui.stack);
		Assert.Equal(info, ui.currentFrame.prev);
		ui.currentFrame.transform.Find("Ok").SendMessage("OnClick");
		Assert.True(accepted);

		ui.Back();
		UIFrame.onShow -= onShow;
		// onShow fired three times, for info, terms, and info again after Back.
		Assert.Equal(new[] { info, terms, info }, shown);
		Assert.Equal(info, ui.currentFrameInfo);
		Assert.Equal(new[] { info }, ui.stack);
	}

	[Fact]
	public void UnifiedMessageAnswersItsHandlerAndCloses()
	{
		var ui = StartUI();
		ui.Show(Resources.Load<UIFrameInfo>("UI/Info"));
		bool answered = false;

		Assert.True(ui.ShowUnifiedMessage("Hello", () => answered = true));
		var message = Object.FindObjectOfType<UIContextUnifiedMessage>();
		Assert.Equal("Hello", message.transform.Find("Text").GetComponent<UILabel>().text);
		Assert.False(message.transform.Find("No").gameObject.activeSelf);
		message.transform.Find("Yes").SendMessage("OnClick");
		// The answer and the close are checked only after one engine frame has run.
		EngineLoop.Frame();
		Assert.True(answered);
		Assert.Null(Object.FindObjectOfType<UIContextUnifiedMessage>());
	}
}
