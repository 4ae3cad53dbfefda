using System;
using Xunit;

public class CoreTests
{
	enum RideEvent { Allow }
	enum OtherEvent { Allow }

	int _allowed;

	void Allow()
	{
		_allowed++;
	}

	[Fact]
	public void MessengerDeliversAcrossFormsByEnumValueAndType()
	{
		string heard = null;
		Action<string> listener = s => heard = s;
		Messenger.AddListener(RideEvent.Allow, listener);
		Messenger<string>.Invoke(OtherEvent.Allow, "other enum");
		Messenger.Invoke(RideEvent.Allow, 5);
		Assert.Null(heard);
		Messenger<string>.Invoke(RideEvent.Allow, "level");
		Assert.Equal("level", heard);
		Messenger.RemoveListener(RideEvent.Allow, listener);
		Messenger.Invoke(RideEvent.Allow, "removed");
		Assert.Equal("level", heard);
	}

	[Fact]
	public void MessengerRemovesANewDelegateToTheSameMethod()
	{
		Messenger.AddListener(RideEvent.Allow, new Action(Allow));
		Messenger.Invoke(RideEvent.Allow);
		Messenger.RemoveListener(RideEvent.Allow, new Action(Allow));
		Messenger.Invoke(RideEvent.Allow);
		Assert.Equal(1, _allowed);
	}
}
