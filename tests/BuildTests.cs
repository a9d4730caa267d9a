/*
 * Moves the saved player by hand and saves, then checks that UndoMove returns it to the earlier
 * saved position (1, -1).
 */
using UnityEngine;
using Xunit;

public class BuildTests
{
    [Fact]
    public void UndoMovePutsThePlayerBackWhereItStood()
    {
        Scenes.Play("kind bubble\n\n....\n...p\n\n####\n#P.#");
        Transform player = Object.FindObjectsOfType<SavedElement>()[0].transform;
        player.position = new Vector3(2, -1);
        GameManager.SaveGameState();

        GameManager.UndoMove();

        Assert.Equal(new Vector3(1, -1), player.position);
    }
}
