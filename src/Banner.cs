/*
 * Both public handlers do the same thing: they set the shared Game.Instance.state to Pause.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class Banner : MonoBehaviour
{
    public void GoToMarket()
    {
        Game.Instance.state = Game.GameState.Pause;
    }

    public void CloseBunner()
    {
        Game.Instance.state = Game.GameState.Pause;
    }
}
