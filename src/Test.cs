/*
 * Debug hotkeys for this object: R toggles the HumanoidCore ragdoll, keys 1 to 9 play emotes 0 to
 * 8, and key 0 plays emote 9.
 */
using Humanoid_Basics.Player;
using UnityEngine;

public class Test : MonoBehaviour
{
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.R))
        {
            // The component is looked up again on every press instead of being cached.
            GetComponent<HumanoidCore>().ToggleRagdoll();
        }

        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            GetComponent<HumanoidEmotes>().PlayEmote(0);
        }
        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            GetComponent<HumanoidEmotes>().PlayEmote(1);
        }
        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            GetComponent<HumanoidEmotes>().PlayEmote(2);
        }
        if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            GetComponent<HumanoidEmotes>().PlayEmote(3);
        }
        if (Input.GetKeyDown(KeyCode.Alpha5))
        {
            GetComponent<HumanoidEmotes>().PlayEmote(4);
        }
        if (Input.GetKeyDown(KeyCode.Alpha6))
        {
            GetComponent<HumanoidEmotes>().PlayEmote(5);
        }
        if (Input.GetKeyDown(KeyCode.Alpha7))
        {
            GetComponent<HumanoidEmotes>().PlayEmote(6);
        }
        if (Input.GetKeyDown(KeyCode.Alpha8))
        {
            GetComponent<HumanoidEmotes>().PlayEmote(7);
        }
        if (Input.GetKeyDown(KeyCode.Alpha9))
        {
            GetComponent<HumanoidEmotes>().PlayEmote(8);
        }
        // Key 0 comes after 9 on the keyboard row, so it maps to index 9, the tenth emote.
        if (Input.GetKeyDown(KeyCode.Alpha0))
        {
            GetComponent<HumanoidEmotes>().PlayEmote(9);
        }

    }
}
