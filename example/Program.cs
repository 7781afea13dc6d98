// The start: does the loader's part and the game's part, against the host stand-in of stubs/,
// and prints each music state change, posted sound and RTPC change as it comes.
using System;
using System.Collections.Generic;
using System.IO;
using AIGraph;
using BepInEx;
using DynamicMusic;
using Enemies;
using GameData;
using Player;
using UnityEngine;

// The game's folder, with BepInEx/config under it.
Paths.GameRootPath = Path.Combine(AppContext.BaseDirectory, "game");

// The game's music state data blocks.
foreach (uint id in new uint[] { 5, 9, 10, 11, 14 })
{
    var block = new MusicStateDataBlock { persistentID = id, name = "MusicState_" + id, internalEnabled = true };
    block.m_gameEventSounds.Add(new GameEventSound { GameEvent = GameEvent.eGameEvent.None, SoundEvent = "combat_cooldown_up_" + id });
    GameDataBlockBase<MusicStateDataBlock>.AddBlock(block);
}
GameDataBlockBase<MusicStateDataBlock>.GetBlock(5).m_SwitchesOnEnter.Add(new MusicSwitchData { switchGroup = "randomizer_tension_pulse", switchName = "tension_pulse_", randomCount = 10 });
new GameObject().AddComponent<MusicManager>();

// The loader creates the plug-in and calls Load; the game then runs StartMainGame.Start.
new MusicAdapter().Load();
new StartMainGame().Start();

// The local player spawns, combat starts, and five aggressive enemies stand in sight.
var node = new AIG_CourseNode();
var player = new PlayerAgent { IsLocallyOwned = true, CourseNode = node };
player.Setup(0);
DramaManager.CurrentStateEnum = DRAMA_State.COMBAT_REGULAR;
for (int i = 0; i < 5; i++)
{
    var enemy = new EnemyAgent { m_position = new Vector3(i, 0f, 15f), CourseNode = node };
    node.m_enemiesInNode.Add(enemy);
    enemy.AI.ModeChange(Agents.AgentMode.Agressive);
}

MusicMachine machine = MusicManager.Machine;
int states = 0, sounds = 0;
var rtpc = new Dictionary<uint, float>();
for (int frame = 0; frame < 240; frame++)
{
    Engine.Frame();
    for (; states < machine.StateChanges.Count; states++)
        Console.WriteLine($"{Clock.Time,6:F2}s  music state  {machine.StateChanges[states]}");
    for (; sounds < machine.Sound.Posted.Count; sounds++)
        Console.WriteLine($"{Clock.Time,6:F2}s  sound posted {machine.Sound.Posted[sounds]}");
    foreach (var pair in machine.Sound.RTPCValues)
    {
        if (!rtpc.TryGetValue(pair.Key, out float last) || last != pair.Value)
            Console.WriteLine($"{Clock.Time,6:F2}s  RTPC {pair.Key} = {pair.Value}");
        rtpc[pair.Key] = pair.Value;
    }
}
