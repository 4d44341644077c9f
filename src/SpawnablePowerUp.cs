using System;
using Humanoid_Basics.Core.Helpers;
using Humanoid_Basics.Player;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Settings handed to SkinChanger when a skin-changing power-up is collected.
/// </summary>
[Serializable]
public class PowerUpSkinChangeOption
{
    public int skinIndex;
    public int skinChangeAnimationIndex;
    public float delayBeforeSkinChange;
    public bool playAnimationAfterSkinChange;
    public float delayAfterSkinChange;
    public int animationAfterSkinChangeIndex;
}

public class SpawnablePowerUp : MonoBehaviour
{
    private HumanoidCore humanoidCore;
    private GameObject playerObject;
    private bool collected;

    [SerializeField] private bool isSkinChanger = true;

    [HideInInspector] public UnityEvent<float> onPowerupCollected = new();

    public bool winsGame;

    [Header("Animation Power Up Settings")] [SerializeField]
    private int animationIndex;

    [Header("Skin Change Power Up Settings")]
    public PowerUpSkinChangeOption powerUpSkinChangeOptions;

    [Header("Aesthetics")] [SerializeField]
    private GameObject mesh;

    [SerializeField] private float animationDuration;
    [SerializeField] private AnimationCurve heightOverTime;
    [SerializeField] private AnimationCurve rotationOverTime;

    private void Start()
    {
        playerObject = GameObject.FindGameObjectWithTag("Player");

        // Throws if no object is tagged Player when the power-up starts.
        humanoidCore = playerObject.GetComponent<HumanoidCore>();
    }

    private void Update()
    {
        //use heightOverTime and rotationOverTime with the animationLoop to get the height and rotation
        var normalizedTime = Time.time % animationDuration / animationDuration;
        var height = heightOverTime.Evaluate(normalizedTime);
        var rotation = rotationOverTime.Evaluate(normalizedTime) * 360f;

        //apply the height and rotation to the mesh
        mesh.transform.localPosition = new Vector3(0f, height, 0f);
        mesh.transform.localRotation = Quaternion.Euler(0f, rotation, 0f);
    }

    private void OnTriggerEnter(Collider other)
    {
        // check if the humanoidCore is the same as the one in the trigger; each of the player's
        // colliders enters before the delayed destroy, so only the first collects
        var humanoidCore = other.GetComponentInParent<HumanoidCore>();
        if (!collected && humanoidCore != null && humanoidCore == this.humanoidCore)
        {
            collected = true;

            //get the emotes script
            var emotes = playerObject.GetComponent<HumanoidEmotes>();

            // The skin change or emote only plays while the number collected is not one short of
            // the total; at that count only the event and collection below run.
            if (SpiritoLibroManager.instance.collectedPowerups != SpiritoLibroManager.instance.totalPowerups - 1)
            {
                //have the camera zoom in
                CameraSystem.Instance.ZoomIn(emotes.animationList[animationIndex].animLength);

                if (isSkinChanger)
                {
                    //get a reference to the skin changer
                    var skinChanger = playerObject.GetComponentInChildren<SkinChanger>();
                    if (skinChanger != null)
                        skinChanger.StartCoroutine(skinChanger.ChangeSkinCoroutine(powerUpSkinChangeOptions));
                }
                else
                {
                    //play the emote
                    if (emotes != null) emotes.PlayEmote(animationIndex);
                }
            }

            //invoke power up collected event
            onPowerupCollected.Invoke(emotes.animationList[animationIndex].animLength);

            //spawn another powerup
            SpiritoLibroManager.instance?.CollectPowerup(this);

            //then destroy
            Destroy(gameObject, 0.1f);
        }
    }
}
