/*
 * Checks the start of a game and the setup stage: supply, tool and tick panels, settler popups,
 * which actions a tapped square offers, tool lending and the craft menu. GameTest is the base
 * class for these and the day tests. Its constructor destroys any kept GameManager and reloads the
 * scene, so every test starts a new game. Tests read state through Game, which is
 * GameManager.instance. Because all tests share that one instance, parallel runs are turned off
 * for the whole assembly.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts a fresh game, as New Game does: the kept GameManager goes, scene 0 is built anew.
public abstract class GameTest {
    /// <summary>
    /// Runs before every test, so the instance kept from the previous test is destroyed before the
    /// scene loads again.
    /// </summary>
    protected GameTest () {
        if (GameManager.instance != null) {
            Object.Destroy(GameManager.instance.gameObject);
        }
        Scene.Load();
    }

    /// <summary>
    /// Each line goes through Program.Run in order, and the outputs are joined with newlines. When
    /// there are several commands, the output of the last "show" sits at the end, so those asserts
    /// use Contains or EndsWith.
    /// </summary>
    protected static string Play (params string[] lines) {
        return string.Join("\n", lines.Select(Program.Run));
    }

    protected static GameManager Game {
        get { return GameManager.instance; }
    }
}

public class SetupTests : GameTest {
    [Fact]
    public void StartShowsSupplyToolsAndTick () {
        Assert.Equal("ResourceStats1 [active, y 0]\nFood: 8\nStone: 1\nWood: 2\nReed: 0", Play("show ResourceStats1"));
        Assert.Equal("ResourceStats2 [active, y 0]\nSpear: 0\nMaster Spear: 0\nBasket: 0\nMaster Basket: 0", Play("show ResourceStats2"));
        Assert.Equal("Tick [active, y 0]\nDay 0\nTick 0", Play("show Tick"));
        // Nine squares are known at the start, and the mammoth square (5, 5) is not one of them.
        Assert.Equal(9, Game.knownSpaces.Count);
        Assert.DoesNotContain(new Position(5, 5), Game.knownSpaces);
    }

    [Fact]
    public void HoverShowsSettlerPopupAndLeaveHidesIt () {
        string popup = Play("hover Settler1_Button", "show Settler1_Stats");
        Assert.Contains("[active", popup);
        Assert.Contains("Ugg\n<size=9>Strong, and first to the hunt.</size>", popup);
        // Attack reads 4, with the +1 bonus shown in green.
        Assert.Contains("HP: 10\nAttack: 4 (<color=#0B8C0B>+1</color>)\nCraft: 1\nGather: 2", popup);
        Assert.Contains("[inactive", Play("leave Settler1_Button", "show Settler1_Stats"));
    }

    [Fact]
    public void TapOffersOnlyTheActionsValidOnTheSquare () {
        Play("click Settler1_Button", "tap 2 2");
        // Splitting on '[' and ',' leaves the state word as element 1; for example "CraftButton
        // [interactable, y 0]" gives "interactable". On (2, 2) only crafting is offered.
        Assert.Equal("interactable|not interactable|not interactable", string.Join("|", new[] { "CraftButton", "GatherButton", "HuntButton" }.Select(name => Play("show " + name).Split('[', ',')[1])));
        Play("tap 3 3");
        Assert.Contains("[interactable", Play("show GatherButton"));
        Assert.Contains("[interactable", Play("show HuntButton"));
        // An unknown square hides the bar and keeps selecting.
        Play("tap 5 5");
        Assert.Contains("[inactive", Play("show Actions"));
        Assert.True(GameObject.Find("UI").GetComponent<UI>().squareSelect);
        // A square with nothing left offers no gathering.
        Game.grid[3, 2].resource = new System.Collections.Generic.KeyValuePair<ResourceType, int>(ResourceType.Stone, 0);
        Play("tap 3 2");
        Assert.Contains("[not interactable", Play("show GatherButton"));
    }

    [Fact]
    public void HuntAndGatherLendTheBestToolInStock () {
        Game.tools[GameManager.data.tools["spear"]] = 1;
        Game.tools[GameManager.data.tools["masterspear"]] = 1;
        // Stock goes best first: the first hunter, Settler1, gets the Master Spear, and Settler4
        // gets the plain Spear. With no basket in stock, the gatherer's log line names no tool.
        Play("click Settler1_Button", "tap 3 3", "click HuntButton", "click Settler4_Button", "tap 3 3", "click HuntButton", "click Settler2_Button", "tap 1 1", "click GatherButton");
        Assert.EndsWith("Ugg: Hunt at (3, 3) with Master Spear\nMira: Hunt at (3, 3) with Spear\nAyla: Gather at (1, 1)", Play("show LogContent"));
        // With the Master Spear, Settler1's attack goes from 4 (+1) to 8 (+5).
        Assert.Contains("Attack: 8 (<color=#0B8C0B>+5</color>)", Play("hover Settler1_Button", "show Settler1_Stats"));
        // Both spears are lent out, so the stock shows 0 until the day ends.
        Assert.Contains("Spear: 0\nMaster Spear: 0", Play("show ResourceStats2"));
        Assert.Equal(new Color(0f, 1f, 23f / 255f), GameObject.Find("Settler1_Button").GetComponent<Image>().color);
        // Execute becomes clickable once orders are queued.
        Assert.Contains("[interactable", Play("show ExecuteButton"));
    }

    [Fact]
    public void CraftMenuReservesRefundsAndQueues () {
        Play("click Settler3_Button", "tap 2 2", "click CraftButton");
        Assert.Equal("SpearBox [active, y 0]\nAttack +2\n0\n+\n-\n2\n1\n0", Play("show SpearBox"));
        // Plus pays at once and is refused when the supply is short; Minus and Cancel refund.
        Play("click SpearBox/Plus", "click SpearBox/Plus");
        // The first Plus spends the whole start of 1 Stone and 2 Wood, so the second Plus is
        // refused and the count stays at 1.
        Assert.Contains("Stone: 0\nWood: 0", Play("show ResourceStats1"));
        Assert.Contains("\n1\n", Play("show SpearBox"));
        Play("click SpearBox/Minus");
        Assert.Contains("Stone: 1\nWood: 2", Play("show ResourceStats1"));
        Play("click SpearBox/Plus", "click CraftCancel");
        Assert.Contains("Stone: 1\nWood: 2", Play("show ResourceStats1"));
        // Cancel moves the craft modal to y 420 but leaves it active.
        Assert.Contains("[active, y 420]", Play("show CraftModal"));
        Play("click CraftButton", "click SpearBox/Plus", "click DoCraft");
        Task task = Game.settlers["Settler3"].tasks.Single();
        Assert.Equal(TaskType.Craft, task.taskType);
        // DoCraft queues one Craft task that holds the count per tool key; the cost was already
        // paid by Plus, so the supply stays at 0.
        Assert.Equal(1, task.craftCounts["spear"]);
        Assert.Contains("Stone: 0\nWood: 0", Play("show ResourceStats1"));
    }

    [Fact]
    public void TickButtonMovesTheLogDownAndBackUp () {
        // Each click of TickButton toggles the log between y -200 and y 200.
        Assert.Contains("[active, y -200]", Play("click TickButton", "show Log"));
        Assert.Contains("[active, y 200]", Play("click TickButton", "show Log"));
    }
}
