/*
 * Drives whole days through the text commands that Play sends to Program.Run, then checks the game
 * state and the labels that "show" returns. Each test gives orders by clicking a settler, tapping
 * a square and clicking an action. The first ExecuteButton click starts the day, and each later
 * click runs one tick. EndTheDay then finishes the day, so the summary modal and the next-day flow
 * can be checked.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DayTests : GameTest {
    /// <summary>
    /// Autoplay is switched on, given 12 frames to run the rest of the day, then clicked again; the
    /// end-of-day asserts depend on 12 frames being enough.
    /// </summary>
    private static readonly string[] EndTheDay = { "click Autoplay", "frames 12", "click Autoplay" };

    [Fact]
    public void ExecuteStartsTheDayThenStepsAndAutoplayEndsIt () {
        Play("click Settler2_Button", "tap 1 1", "click GatherButton", "click ExecuteButton");
        // After the first click the day has begun but no tick has run yet, so the button reads
        // Next, and Settler1, who got no order, holds a single Idle task.
        Assert.Equal("ExecuteButton [interactable, y 0]\nNext", Play("show ExecuteButton"));
        Assert.Equal(TaskType.Idle, Game.settlers["Settler1"].tasks.Single().taskType);
        Assert.Contains("Day 0\nTick 1", Play("click ExecuteButton", "show Tick"));
        Play(EndTheDay);
        Assert.Contains("Day 1\nTick 0", Play("show Tick"));
        Assert.Contains("[active, y 75]", Play("show StatsModal"));
        Assert.Equal("ExecuteButton [not interactable, y 0]\nExecute", Play("show ExecuteButton"));
    }

    [Fact]
    public void GatherDrainsTheSquareIntoSupplyAndExploresAroundIt () {
        Game.tools[GameManager.data.tools["basket"]] = 1;
        Play("click Settler2_Button", "tap 1 1", "click GatherButton", "click ExecuteButton", "click ExecuteButton");
        // Ayla's Gather 3 + 1, and the basket's 2.
        Assert.Equal(4, Game.grid[1, 1].resource.Value);
        // The supply starts at 8 Food, so one tick of a 6 yield gives 8 + 6 = 14.
        Assert.Contains("Food: 14", Play("show ResourceStats1"));
        // Gathering at (1, 1) also marks the neighbouring square (0, 0) as known.
        Assert.Contains(new Position(0, 0), Game.knownSpaces);
        Play("click ExecuteButton");
        // The second tick finds only 4 left, so the square ends at 0 and the Gather task is
        // dropped.
        Assert.Equal(0, Game.grid[1, 1].resource.Value);
        Assert.DoesNotContain(Game.settlers["Settler2"].tasks, task => task.taskType == TaskType.Gather);
    }

    [Fact]
    public void HuntingTheMammothKillsSomeAndWins () {
        // (5, 5) is not known at the start, so it has to be added before it can be tapped.
        Game.knownSpaces.Add(new Position(5, 5));
        for (int i = 1; i <= 4; i++) {
            Play("click Settler" + i + "_Button", "tap 5 5", "click HuntButton");
        }
        Play("click ExecuteButton", "click ExecuteButton");
        Animal mammoth = Game.grid[5, 5].animal;
        // After one tick with all four settlers hunting, the mammoth is down to 21 HP, and
        // Settler1 has 7 HP, down from 10.
        Assert.Equal(21, mammoth.hp);
        Assert.Equal(7, Game.settlers["Settler1"].attributes["HP"]);
        Play("click ExecuteButton", "click ExecuteButton", "click ExecuteButton");
        Assert.Equal(State.Dead, mammoth.state);
        Assert.True(Game.mammothVictory);
        // Ayla and Bork fell to it: no popup, portrait disabled.
        Assert.Equal(State.Dead, Game.settlers["Settler2"].state);
        Assert.Contains("[not interactable", Play("show Settler2_Button"));
        Assert.Contains("[inactive", Play("hover Settler2_Button", "show Settler2_Stats"));
        Play("click ExecuteButton");
        // One more tick after the kill takes from the carcass, leaving its resource below 40.
        Assert.True(mammoth.resource.Value < 40);
        Play(EndTheDay);
        Assert.Contains("Victory", Play("show StatsText"));
        Assert.Contains("Continue\nPlaying", Play("show NextDayButton"));
        Assert.True(GameObject.Find("StatsModal").GetComponent<AudioSource>().isPlaying);
        // After Continue Playing, the dead mammoth's square offers Collect Meat in place of Hunt.
        Assert.Contains("Collect\nMeat", Play("click NextDayButton", "click Settler1_Button", "tap 5 5", "show HuntButton"));
    }

    [Fact]
    public void CraftedToolsAreCountedAndLentTheNextDay () {
        Play("click Settler3_Button", "tap 2 2", "click CraftButton", "click SpearBox/Plus", "click DoCraft", "click ExecuteButton", "click ExecuteButton");
        Assert.Contains("Spear: 1", Play("show ResourceStats2"));
        Play(EndTheDay);
        Play("click NextDayButton", "click Settler1_Button", "tap 3 3", "click HuntButton");
        // The lent spear adds 2 to the attack of 4 shown at setup, giving 6. While it is lent the
        // stock reads 0, and it returns when the day ends.
        Assert.Contains("Attack: 6", Play("hover Settler1_Button", "show Settler1_Stats"));
        Assert.Contains("Spear: 0", Play("show ResourceStats2"));
        Play("click ExecuteButton");
        Play(EndTheDay);
        Assert.Contains("Spear: 1", Play("show ResourceStats2"));
    }

    [Fact]
    public void SummaryThenNextDayRegrowsRespawnsAndShowsKnownPlaces () {
        Game.hpBonus = -1;
        Play("click Settler2_Button", "tap 1 1", "click GatherButton", "click Settler1_Button", "tap 3 3", "click HuntButton", "click ExecuteButton");
        Play(EndTheDay);
        // Split with a count of 2 drops the first line of the summary text and keeps the rest
        // whole.
        Assert.Equal("Food gained: 16\nWood gained: 0\nStone gained: 0\nReed gained: 0\n\nFood consumed by Settlers: 8", Play("show StatsText").Split('\n', 2)[1]);
        // Ending the day resets hpBonus from -1 to 0.
        Assert.Equal(0, Game.hpBonus);
        Assert.Equal(State.Dead, Game.grid[3, 3].animal.state);
        // Twenty frames let the next day finish setting up before the checks on respawn, regrowth
        // and the Known marker.
        Play("click NextDayButton", "frames 20");
        Assert.Equal(Stage.Setup, Game.stage);
        Assert.Equal(State.Alive, Game.grid[3, 3].animal.state);
        Assert.Equal(3, Game.grid[1, 1].resource.Value);
        Assert.True(Game.grid[0, 0].transform.FindChild("Known").gameObject.activeSelf);
    }

    [Fact]
    public void HungerKillsAllAndNewGameStartsAfresh () {
        Game.supply[ResourceType.Food] = 1;
        foreach (Settler settler in Game.settlers.Values) {
            // Each settler's base HP is set so that base plus bonus equals 1, so hunger at the end
            // of the day kills everyone.
            settler.attributes["HP"] = 1 - settler.GetBonusAttribute("HP");
        }
        Play("click Settler1_Button", "tap 2 1", "click GatherButton", "click ExecuteButton");
        Play(EndTheDay);
        // Only 1 Food is in supply, so 1 is all that can be consumed.
        Assert.Equal(1, Game.energyConsumed);
        Assert.Contains("GAME OVER", Play("show StatsText"));
        Assert.Contains("[not interactable", Play("show Settler1_Button"));
        GameManager old = Game;
        Play("click NextDayButton");
        // NextDayButton after a game over builds a new GameManager, so Game refers to a different
        // instance.
        Assert.NotSame(old, Game);
        Assert.Equal(State.Alive, Game.settlers["Settler1"].state);
        Assert.Contains("Food: 8", Play("show ResourceStats1"));
        Assert.Contains("Day 0\nTick 0", Play("show Tick"));
    }
}
