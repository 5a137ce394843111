using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Scratch
{
	private readonly ITestOutputHelper _out;
	public Scratch(ITestOutputHelper o) { _out = o; }

	[Fact]
	public void Play()
	{
		string dir = Path.Combine(Path.GetTempPath(), "scratch-" + Guid.NewGuid());
		GameHost.Start(dir);
		GameHost.Tap("Play");
		GameHost.Wait(8f);
		GameHost.Tap("Level_001");
		GameHost.Wait(4f);
		var blob = GameHost.Find("Blob");
		for (int i = 0; i < 300 && blob.transform.position.x < -3.2f; i++) EngineHost.Frame();
		_out.WriteLine("blob at " + blob.transform.position);
		GameHost.Drag("Blob", new Vector2(-1.153f, 0.203f), 0.5f);
		for (int i = 0; i < 15; i++) { GameHost.Wait(0.1f); _out.WriteLine($"t {Time.time:F2} blob {blob.transform.position} active {blob.activeSelf} v {blob.GetComponent<Rigidbody2D>().velocity}"); }
		GameHost.Wait(5f);
		_out.WriteLine(GameHost.Screen());
		var data = Assets.Scripts.Managers.Manager.Data.Player.Progress;
		_out.WriteLine($"level0 {data.GetLevel(0).Status} level1 {data.GetLevel(1).Status} stars {data.GetLevel(0).BestNumberOfStars}");
		_out.WriteLine("exceptions " + Debug.exceptions.Count);
		foreach (var e in Debug.exceptions) _out.WriteLine(e.ToString());
	}
}
