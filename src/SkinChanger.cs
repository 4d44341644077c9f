using System.Collections;
using Humanoid_Basics.Player;
using UnityEngine;

/// <summary>
/// Sits on a child of the player and swaps the visible skin when a skin-changing powerup is
/// collected, with the player's emotes around the swap.
/// </summary>
public class SkinChanger : MonoBehaviour
{
    [SerializeField] private GameObject[] skins;

    public IEnumerator ChangeSkinCoroutine(PowerUpSkinChangeOption options)
    {
        HumanoidEmotes emotes = GetComponentInParent<HumanoidEmotes>();

        // SKIN CHANGE ANIMATION
        emotes.PlayEmote(options.skinChangeAnimationIndex);

        yield return new WaitForSeconds(options.delayBeforeSkinChange);

        // SHOW CHOSEN SKIN
        for (int i = 0; i < skins.Length; i++)
        {
            skins[i].SetActive(i == options.skinIndex);
        }

        // ANIMATION AFTER
        if (options.playAnimationAfterSkinChange)
        {
            yield return new WaitForSeconds(options.delayAfterSkinChange);

            emotes.PlayEmote(options.animationAfterSkinChangeIndex);
        }
    }
}
