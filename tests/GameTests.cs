/*
 * Plays the example end to end: the constructor points Engine.Output at a fresh StringWriter and
 * starts the Host, and each test then feeds scripts of timed key, click, show and quit commands
 * through Host.Run. Engine writes every event as a timestamped line, and a show writes the object
 * hierarchy, one indented line per object. The helpers At, Lines, Raw, Shown and LastOnCanvas pick
 * those lines back out for the assertions. Some tests also reach into live objects, such as a
 * bomb's Rigidbody2D or Time.timeScale. Helpers such as Round and Step need the Host started
 * first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GGJ2019.Scripts;
using UniRx;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the example's host afresh and plays an input script through the frame loop.</summary>
public class GameTests
{
    // Player 1 walks to a clicked bomb, picks it up and throws it at 80°; it lands beside house 2
    // and its fuse ends at 9.57 s.
    const string Throw = "4.1 click 512 160; 4.4 D 0.3; 4.9 E; 5.2 E 0.35";

    /// <summary>
    /// Replaced on every Restart, so Lines and Raw only ever see the current test's run.
    /// </summary>
    StringWriter output;

    /// <summary>
    /// xUnit builds a new instance for each test, so each test starts from its own Restart.
    /// </summary>
    public GameTests() => Restart();

    /// <summary>
    /// Called again by ThrowAngle so that each angle is measured in a fresh game rather than one
    /// continuing from the last throw.
    /// </summary>
    void Restart()
    {
        output = new StringWriter();
        Engine.Output = output;
        Host.Start();
    }

    /// <summary>
    /// The script's items are separated by "; " and become one command per line. The return value
    /// holds all the output so far, not only this call's. The tests give later calls later times
    /// (1, then 3.5, then 6 in the timer test), so each call relies on the clock carrying on from
    /// where the last one quit.
    /// </summary>
    string Run(string script)
    {
        Host.Run(new StringReader(script.Replace("; ", "\n")));
        return output.ToString();
    }

    /// <summary>Opens GameScene at 1.02 s without the bomb generator, whose random bombs would get in the way.</summary>
    void Round()
    {
        // Return at 1 s loads GameScene, whose scene line the title test expects at 1.02. The quit
        // at 1.1 lets the generator be found and destroyed before any bomb launches at 6.03.
        Run("1 Return; 1.1 quit");
        Object.Destroy(Object.FindObjectOfType<BombGenerator>().gameObject);
    }

    /// <summary>
    /// The time is right-aligned in seven characters with two decimals, so At(1.03, "x") gives "
    /// 1.03 x", matching Engine's lines exactly.
    /// </summary>
    static string At(double seconds, string what) => $"{seconds,7:0.00} {what}";

    List<string> Lines() => output.ToString().Split('\n').ToList();

    /// <summary>The lines printed by the show at that time, indented by depth in the hierarchy.</summary>
    List<string> Raw(double seconds) =>
        Lines().SkipWhile(l => l != At(seconds, "show")).Skip(1).TakeWhile(l => !Regex.IsMatch(l, @"^ *\d+\.\d\d ")).ToList();

    List<string> Shown(double seconds) => Raw(seconds).Select(l => l.Trim()).ToList();

    /// <summary>
    /// Adding " (" keeps "Player" from also matching "Player2 (...)". Single throws if the object
    /// is missing or appears twice.
    /// </summary>
    string Shown(double seconds, string name) => Shown(seconds).Single(l => l.StartsWith(name + " ("));

    /// <summary>The last child of the Canvas in a show.</summary>
    string LastOnCanvas(double seconds) =>
        Raw(seconds).SkipWhile(l => l != "  Canvas (0.00, 0.00)").Skip(1).TakeWhile(l => l.StartsWith("    ")).Last(l => l[4] != ' ').Trim();

    static Rigidbody2D BombBody() => Object.FindObjectOfType<TimeBomb>().GetComponent<Rigidbody2D>();

    [Fact]
    public void Start_SetsWindowOpensTitleAndSizesCamera()
    {
        // The window line must come before the scene line, so the resolution is set before
        // TitleScene opens.
        var o = Run("0.5 show");
        Assert.True(o.IndexOf(At(0, "window 1280x960")) < o.IndexOf(At(0, "scene TitleScene")));
        Assert.Equal("Main Camera (0.00, 0.00) size 7.5", Shown(0.5, "Main Camera"));
    }

    [Fact]
    public void Title_BlinksAndAnyKeyLoadsGameScene()
    {
        Run("0.5 show; 0.9 show; 1 A; 1.1 quit");
        Assert.EndsWith("text \"PRESS ANY KEY\" alpha 0", Shown(0.5, "PressAnyKey"));
        Assert.EndsWith("text \"PRESS ANY KEY\" alpha 1", Shown(0.9, "PressAnyKey"));
        Assert.Contains(At(1.02, "scene GameScene"), Lines());
    }

    [Fact]
    public void CountDownTimer_TicksOncePerSecondUntilCancelled()
    {
        var timer = new GameObject("Timer").AddComponent<CountDownTimer>();
        var seen = new List<int>();
        // Subscribing alone starts nothing, which is why no value appears before Tick.
        timer.CountDownObservable.Subscribe(seen.Add);
        Run("1 quit");
        Assert.Empty(seen);
        timer.Tick();
        Run("3.5 quit");
        // Tick at 1 s and a run to 3.5 s give three ticks, 15, 14 and 13. After Cancel the list
        // stays the same up to 6 s.
        Assert.Equal(new[] { 15, 14, 13 }, seen);
        timer.Cancel();
        Run("6 quit");
        Assert.Equal(new[] { 15, 14, 13 }, seen);
    }

    [Fact]
    public void ErrorMessage_GivesTypeMessageAndStackTrace()
    {
        try
        {
            // The exception is thrown rather than only constructed, so that it carries a stack
            // trace naming this method.
            throw new InvalidOperationException("boom");
        }
        catch (Exception e)
        {
            var text = ErrorMessage.create(e);
            Assert.StartsWith("System.InvalidOperationException: boom", text);
            Assert.Contains(nameof(ErrorMessage_GivesTypeMessageAndStackTrace), text);
        }
    }

    [Fact]
    public void ReadyCountdown_Counts3To1WithSoundThenClears()
    {
        Run("1 Return; 4.1 quit");
        var lines = Lines();
        Assert.Contains(At(1.03, "text CountDownText \"3\""), lines);
        Assert.Contains(At(2.03, "text CountDownText \"2\""), lines);
        Assert.Contains(At(3.03, "text CountDownText \"1\""), lines);
        Assert.Contains(At(4.03, "text CountDownText \"\""), lines);
        Assert.Equal(new[] { 1.03, 2.03, 3.03 }.Select(t => At(t, "sound one-shot countdown")), lines.Where(l => l.EndsWith("countdown")));
    }

    [Fact]
    public void RoundClock_PlaysMusicAndCounts99To1ThenClears()
    {
        Run("1 Return; 104 quit");
        var lines = Lines();
        Assert.Contains(At(6.03, "sound play battle"), lines);
        Assert.Contains(At(5.03, "text GameTimeText \"98\""), lines);
        Assert.Contains(At(102.03, "text GameTimeText \"1\""), lines);
        Assert.Contains(At(103.03, "text GameTimeText \"\""), lines);
        // The count is one line for "99", 98 lines for 98 down to 1, and one for the empty text.
        Assert.Equal(1 + 98 + 1, lines.Count(l => l.Contains("text GameTimeText")));
    }

    [Fact]
    public void BlockCounts_ShowTwoDigitsAndFollowEachLoss()
    {
        Round();
        Run(Throw + "; 10 quit");
        Assert.Contains(At(1.03, "text Player1BlockCount \"04\""), Lines());
        Assert.Contains(At(1.03, "text Player2BlockCount \"04\""), Lines());
        Assert.Contains(Lines(), l => l.EndsWith("text Player2BlockCount \"02\""));
    }

    [Fact]
    public void TimeOut_EqualHousesDraw_StopsMusicPausesAndBlinks()
    {
        // Nobody acts, so both houses keep their blocks and the time-out ends in a draw.
        Run("1 Return; 104 show; 104.5 show");
        Assert.Contains(At(103.03, "sound stop battle"), Lines());
        Assert.Contains(At(103.03, "DrawPanel active"), Lines());
        Assert.Contains(At(103.05, "sound one-shot jingle"), Lines());
        Assert.Equal(0, Time.timeScale);
        Assert.StartsWith("DrawPanel", LastOnCanvas(104));
        Assert.EndsWith("alpha 1", Shown(104, "PressEscape"));
        Assert.EndsWith("alpha 0", Shown(104.5, "PressEscape"));
    }

    [Fact]
    public void Escape_OnResultPanel_ReturnsToTitleAndANewRoundPlays()
    {
        Run("1 Return; 104 Escape; 105 Return; 106.1 quit");
        Assert.Contains(At(104.02, "DrawPanel inactive"), Lines());
        Assert.Contains(At(104.02, "scene TitleScene"), Lines());
        Assert.Contains(At(105.02, "scene GameScene"), Lines());
        Assert.Contains(At(106.03, "text CountDownText \"2\""), Lines());
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void Players_IgnoreInputUntilPlaying()
    {
        // Keys at 2 s and 2.2 s fall inside the 1.03 to 4.03 countdown and are ignored. The same
        // keys at 4.1 s move both players.
        Run("1 Return; 2 D 0.5; 2 LeftArrow 0.5; 2.2 Space; 2.2 L; 3 show; 4.1 D 0.5; 4.1 LeftArrow 0.5; 4.7 show");
        Assert.Equal("Player (-4.00, -6.00)", Shown(3, "Player"));
        Assert.Equal("Player2 (4.00, -6.00)", Shown(3, "Player2"));
        Assert.DoesNotContain(Lines(), l => l.EndsWith("jump"));
        Assert.StartsWith("Player (-1.90, -6.00)", Shown(4.7, "Player"));
        Assert.StartsWith("Player2 (1.90, -6.00)", Shown(4.7, "Player2"));
    }

    [Fact]
    public void Player1_MovesFacesJumpsAndLands()
    {
        Round();
        Run("4.1 D 0.5; 4.4 show; 4.7 A 0.2; 4.85 show; 5 Space; 5.3 show; 7 show");
        Assert.Equal("Player (-2.74, -6.00) isRightRunning", Shown(4.4, "Player"));
        Assert.Equal("Player (-2.53, -6.00) isLeftRunning", Shown(4.85, "Player"));
        Assert.Equal(-1, Object.FindObjectOfType<Player>().transform.localScale.x);
        Assert.Contains(At(5.02, "sound one-shot jump"), Lines());
        Assert.Matches(@"Player \(-2\.74, -[0-5]\.\d\d\) isJump", Shown(5.3, "Player"));
        Assert.Equal("Player (-2.74, -6.00) isIdle", Shown(7, "Player"));
    }

    [Fact]
    public void Player2_ArrowsMoveLJumpsPPicksUpAndThrows()
    {
        Round();
        Run("4.1 click 832 160; 4.2 LeftArrow 0.2; 4.3 show; 4.6 L; 4.8 show; 6.5 P; 6.6 show; 6.8 P 0.35; 7.3 show");
        Assert.Equal("Player2 (3.58, -6.00) isLeftRunning", Shown(4.3, "Player2"));
        Assert.Contains(At(4.62, "sound one-shot jump"), Lines());
        Assert.Matches(@"Player2 \(3\.16, -[0-5]\.\d\d\) isJump", Shown(4.8, "Player2"));
        Assert.Equal("Bomb (3.16, -5.00)", Shown(6.6, "Bomb"));
        Assert.Contains(At(7.17, "sound one-shot throw"), Lines());
        Assert.True(BombBody().velocity.x < 0);
    }

    [Fact]
    public void Player1_PicksUpOntoLiftPointAndThrowsWithALitFuse()
    {
        Round();
        Run("4.1 click 512 160; 4.4 D 0.3; 4.9 E; 5 show; 5.05 D 0.2; 5.3 show");
        Assert.Equal("Bomb (-2.74, -5.00)", Shown(5, "Bomb"));
        Assert.Equal("Bomb (-1.90, -5.00)", Shown(5.3, "Bomb"));
        Assert.Equal(0, Object.FindObjectOfType<TimeBomb>().GetComponent<Animator>().speed);
        Run("5.4 E 0.35; 5.8 quit");
        Assert.Contains(At(5.77, "sound one-shot throw"), Lines());
        Assert.Null(Object.FindObjectOfType<TimeBomb>().transform.parent);
        Assert.Equal(1, Object.FindObjectOfType<TimeBomb>().GetComponent<Animator>().speed);
    }

    double ThrowAngle(string turn, double held)
    {
        Restart();
        Round();
        // Each call picks up a bomb clicked in front of player 1, turns with the given key and
        // holds E for the given number of seconds before the throw.
        Run($"4.1 click 384 160; 4.3 {turn}; 4.5 E; 4.7 E {held}; 5.3 quit");
        // Treats 16 as the throw speed, so acos of velocity.x / 16 gives the angle from +x. For
        // example, 40° facing left shows as 180 - 40 = 140.
        return Math.Acos(BombBody().velocity.x / 16) * 180 / Math.PI;
    }

    [Fact]
    public void ThrowAngle_GrowsWithHoldTime_CapsAt80_MirrorsFacingLeft()
    {
        Assert.Equal(40, ThrowAngle("D", 0.15), 1);
        Assert.Equal(80, ThrowAngle("D", 0.5), 1);
        Assert.Equal(140, ThrowAngle("A", 0.15), 1);
    }

    void Step(Rigidbody2D body)
    {
        // Runs one frame at a time until the velocity changes, with (frame + 1) / 60 as the next
        // frame's time at 60 frames a second. Invariant formatting keeps "." as the decimal point
        // in every culture. If the velocity never changes, this loop does not end.
        var v = body.velocity;
        while (body.velocity.x == v.x && body.velocity.y == v.y) Run(FormattableString.Invariant($"{(Engine.frame + 1) / 60.0} quit"));
    }

    [Fact]
    public void Sliding_LosesAQuarterPerStepOnlyWhileVerticalSpeedIsZero()
    {
        Round();
        Run("4.1 click 512 160; 5 quit");
        var body = BombBody();
        // Each step while y is 0 multiplies x by 0.75, so 4 becomes 3 and then 2.25. With y at 3,
        // x stays at 4.
        body.velocity = new Vector2(4, 0);
        Step(body);
        Assert.Equal(3, body.velocity.x);
        Step(body);
        Assert.Equal(2.25f, body.velocity.x);
        body.velocity = new Vector2(4, 3);
        Step(body);
        Assert.Equal(4, body.velocity.x);
    }

    [Fact]
    public void BombGenerator_LaunchesALoggedBombEvery5Seconds()
    {
        Run("1 Return; 6.1 quit");
        // After splitting on spaces, word 0 is the time, word 3 the angle and word 6 the force.
        var words = Lines().Single(l => l.StartsWith(At(6.03, "log Angle: "))).Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int angle = int.Parse(words[3]), force = int.Parse(words[6]);
        Assert.InRange(angle, 0, 359);
        Assert.InRange(force, 0, 999);
        Assert.Contains(At(6.03, "sound one-shot pop"), Lines());
        // The launch velocity is expected to be force × 0.02 along the angle, checked here on x to
        // three decimals.
        Assert.Equal(force * 0.02 * Math.Cos(angle * Math.PI / 180), BombBody().velocity.x, 3);
        Run("11.1 quit");
        Assert.Equal(2, Lines().Count(l => l.Contains("log Angle")));
    }

    [Fact]
    public void DebugSpawner_ClickSpawnsABombThere_AndOnItsColliderAtTheOrigin()
    {
        Round();
        // On the 1280×960 screen with orthographic size 7.5 at the origin, the click (512, 160)
        // maps to x = (512/1280·2 − 1)·7.5·1280/960 = −2 and y = (160/960·2 − 1)·7.5 = −5. In the
        // same way, (1216, 896) maps to (9, 6.5). Each show comes one frame after its click.
        Run("4.5 click 512 160; 4.5167 show; 4.7 click 1216 896; 4.7167 show");
        Assert.Equal("Bomb (-2.00, -5.00)", Shown(4.5167, "Bomb"));
        var bombs = Shown(4.7167).Where(l => l.StartsWith("Bomb (")).ToList();
        Assert.Contains("Bomb (9.00, 6.50)", bombs);
        Assert.Contains("Bomb (0.00, 0.00)", bombs);
    }

    [Fact]
    public void Explosion_AfterTheFuse_DestroysBlocksAndSetsOffOtherBombs()
    {
        Round();
        // The click (992, 160) first places a second bomb at (5.5, −5), beside the spot where the
        // thrown bomb lands.
        Run("4.05 click 992 160; " + Throw + "; 9.5 show; 10 show");
        Assert.DoesNotContain(Shown(9.5), l => l.StartsWith("Explosion"));
        Assert.Contains("Explosion (6.25, -6.25)", Shown(10));
        // Exactly one explosion at 5.5 shows that the second bomb went off once, set off by the
        // first.
        Assert.Single(Shown(10), l => l == "Explosion (5.50, -6.25)");
        Assert.DoesNotContain(Shown(10), l => l.StartsWith("Bomb"));
        // Of house 2's blocks at x 7 and 8, only the two at x = 8 survive.
        Assert.Equal(new[] { "HouseBlock (8.00, -6.00)", "HouseBlock (8.00, -5.00)" },
            Shown(10).Where(l => l.StartsWith("HouseBlock (7") || l.StartsWith("HouseBlock (8")));
    }

    [Fact]
    public void EmptiedHouse_LosesAtOnce()
    {
        Round();
        // A second bomb is clicked in at 6 s and thrown in the same way, taking player 2's last
        // two blocks.
        Run(Throw + "; 6 click 512 160; 6.6 E; 6.7 D 0.1; 6.8 E 0.35; 12 show");
        Assert.Contains(Lines(), l => l.EndsWith("Player1WinPanel active"));
        Assert.Contains(Lines(), l => l.EndsWith("sound stop battle"));
        Assert.Contains(Lines(), l => l.EndsWith("sound one-shot jingle"));
        Assert.StartsWith("Player1WinPanel", LastOnCanvas(12));
        Assert.Equal(0, Time.timeScale);
    }

    [Fact]
    public void TimeOut_MoreBlocksWins()
    {
        Round();
        // After the single throw, player 2 holds two blocks against player 1's four, so the
        // time-out gives a win, not a draw.
        Run(Throw + "; 104 quit");
        Assert.Contains(At(103.03, "Player1WinPanel active"), Lines());
        Assert.DoesNotContain(Lines(), l => l.EndsWith("DrawPanel active"));
    }
}
