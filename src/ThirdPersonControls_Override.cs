/*
 * Replaces the base third-person controller's frame loop. Each frame it reads the movement axes,
 * which are zeroed while attacking or during a camera zoom-in. It then handles the action keys and
 * turns the axes into a camera-relative move direction and facing for HumanoidCore. Alternative
 * jump and run keys work alongside the base keys, and a trigger axis can force running.
 */
using Humanoid_Basics.Core.Helpers;
using Humanoid_Basics.Player;
using UnityEngine;

public class ThirdPersonControls_Override : ThirdPersonControls
{
    [SerializeField] private bool controller = true;
    [Header("Alternative Keys")]
    public KeyCode alternativeJumpKey = KeyCode.Space;
    public KeyCode alternativeRunKey = KeyCode.LeftShift;
    public CameraSystem cameraSystem = null;
    public bool cutScenePlaying;
    private void Start()
    {
        // Only the last assignment is in force when Start returns, so the cursor starts locked.
        Cursor.lockState = CursorLockMode.Locked;

        Cursor.lockState = CursorLockMode.None;


        Cursor.lockState = CursorLockMode.Locked;

        loadedEquipmentPlugin = (humanoidEquipment != null);
        loadedPickupPlugin = (humanoidPickup != null);

        cameraSystem = CameraSystem.Instance;


    }

    private void Update()
    {
        if (!Application.isPlaying) return;

        // LOCK CURSOR ON CLICK
        if (Input.GetMouseButtonDown(0))
        {
            Cursor.lockState = CursorLockMode.Locked;
        }

        // INPUT
        if (!humanoidCore.isAttacking && !CameraSystem.Instance.zoomingIn)
        {
            // Keys give raw axes of -1, 0 or 1. The axes feed both movementAxis, used by
            // PlayerMovement, and HumanoidCore's own axes.
            movementAxis.x = Input.GetAxisRaw("Horizontal");
            movementAxis.y = Input.GetAxisRaw("Vertical");

            humanoidCore.SetXAxis(Input.GetAxisRaw("Horizontal"));
            humanoidCore.SetYAxis(Input.GetAxisRaw("Vertical"));
        }
        else
        {
            humanoidCore.SetXAxis(0);
            humanoidCore.SetYAxis(0);
            movementAxis.x = 0;
            movementAxis.y = 0;
        }


        HandleCameraTarget();

        HandleKeyPress();

        // RUN
        if (Input.GetAxisRaw("LeftTrigger") > 0.1f)
        {
            // This runs after HandleKeyPress, so a left trigger pulled past 0.1 turns running on
            // even after Hold mode has just turned it off.
            humanoidCore.PlayerRun(true);
        }

        PlayerMovement();

        if (useDebug && humanoidCore.isAiming && humanoidCore.equippedWeapon)
        {
            var pivot = cameraCore.cameraObject.transform;
            var start = pivot.position;
            var direction = pivot.forward;
            var color = Color.yellow;

            Physics.Raycast(start, direction, out RaycastHit hitInfo);

            //Debug direction line
            Debug.DrawLine(start, start + direction * 100f, color);
            Debug.DrawRay(humanoidCore.currentWeapon.barrel.position, hitInfo.point - humanoidCore.currentWeapon.barrel.transform.position, color);
        }
    }

    void LateUpdate()
    {
        if (!Application.isPlaying) return;
        if (humanoidCore.humanoidType == HumanoidCore.Type.Npc) return;
    }

    /// <summary>
    /// Turns movementAxis into a ground-plane direction from the camera's flattened forward and
    /// right. With a level camera facing +Z, axes (1, 1) give (1, 0, 1), about 1.41 long, because
    /// the sum is not renormalized.
    /// </summary>
    protected void PlayerMovement()
    {

        // Death and cutscenes return before moveAxis is written, so it keeps its last value.
        if (humanoidCore.humanoidStatus == HumanoidCore.Status.Dead) return;

        // LOCK PLAYER MOVEMENT WHEN ZOOMING IN
        if (cutScenePlaying) return;

        var cameraTransform = cameraSystem.cameraObject.transform;

        var forward = cameraTransform.forward;
        var right = cameraTransform.right;

        forward.y = 0f;
        right.y = 0f;

        var rightMovement = movementAxis.x * right.normalized;
        var upMovement = movementAxis.y * forward.normalized;

        humanoidCore.moveAxis = upMovement + rightMovement;

        if (humanoidCore.inMoveState || humanoidCore.isSwimming)
        {
            if (!humanoidCore.isClimbing)
            {
                Vector3 direction = forward;
                if (humanoidCore.isAiming)
                {
                    direction.y = 0f;

                    humanoidCore.rotationAux = Quaternion.LookRotation(humanoidCore.transformToRotate.position + direction - humanoidCore.transformToRotate.position);
                }

                // The body eases from the animator's rotation toward rotationAux by 10 × deltaTime
                // each frame, about a sixth at 60 fps. rotationAux is set after this, so a new
                // move direction shows from the next frame.
                humanoidCore.transformToRotate.rotation = Quaternion.Lerp(humanoidCore.playerAnimator.transform.rotation, humanoidCore.rotationAux, 10f * Time.deltaTime);

                if (humanoidCore.moveAxis != Vector3.zero)
                {
                    if (!humanoidCore.isAiming)
                    {
                        humanoidCore.rotationAux = Quaternion.LookRotation(humanoidCore.transformToRotate.position + humanoidCore.moveAxis - humanoidCore.transformToRotate.position);
                    }
                }
            }
        }
    }

    protected void HandleCameraTarget()
    {

    }

    protected void HandleKeyPress()
    {
        // JUMP
        if (Input.GetKeyDown(jumpKey) || Input.GetKeyDown(alternativeJumpKey))
        {
            humanoidCore.Jump();

            // STAND
            humanoidCore.SetStand();
        }

        // CROUCH
        if (Input.GetKeyDown(crouchKey))
        {
            humanoidCore.SetCrouch();
        }

        //EQUIP WEAPONS PRIMARY AND SECONDARY
        for (var e = 0; e < keyCodes.Length; e++)
        {
            // Index e in keyCodes picks weapon slot e, and index e in numKeys below plays emote e.
            if (Input.GetKeyDown(keyCodes[e]))
            {
                humanoidCore.SwitchWeapon(e);
            }
        }

        for (var e = 0; e < numKeys.Length; e++)
        {
            if (Input.GetKeyDown(numKeys[e]))
            {
                humanoidEmotes.PlayEmote(e);
            }
        }

        // RUN
        if (runMode == RunMode.Hold)
        {
            humanoidCore.PlayerRun(Input.GetKey(runKey) || Input.GetKey(alternativeRunKey));
        }
        else
        {
            if (Input.GetKeyDown(runKey) || Input.GetKeyDown(alternativeRunKey))
            {
                if (runMode == RunMode.Toggle)
                {
                    humanoidCore.ToggleRun();
                }
            }
        }

        // AIM
        if (aimMode == AimMode.Hold)
        {
            // Holding the shoot key with a weapon equipped also aims.
            humanoidCore.SetAim(Input.GetKey(aimKey) || (Input.GetKey(shootKey) && humanoidCore.equippedWeapon));
        }
        else
        {
            if (Input.GetKeyDown(aimKey))
            {
                if (aimMode == AimMode.Toggle)
                {
                    humanoidCore.ToggleAim();
                }
            }
        }

        // EQUIP WEAPON
        if (Input.GetKeyDown(equipWeaponKey))
        {
            humanoidCore.ToggleWeapon();
        }

        // ATTACK
        if (Input.GetKey(shootKey) && humanoidCore.equippedWeapon)
        {
            // With a weapon, holding shoot fires every frame; without one, only the frame the key
            // goes down calls UseWeapon.
            humanoidCore.UseWeapon();
        }
        else if (Input.GetKeyDown(shootKey) && !humanoidCore.equippedWeapon)
        {
            humanoidCore.UseWeapon();
        }

        // RELOAD
        if (Input.GetKeyDown(reloadKey))
        {
            humanoidCore.ReloadWeapon();
        }

        // PICKUP
        if (loadedPickupPlugin && !humanoidPickup.automaticPickup)
        {
            // PICKUP ITEM
            if (Input.GetKeyDown(pickUpWeaponKey))
            {
                // Manual pickup runs only when the pickup plugin is present and not set to
                // automatic.
                humanoidPickup.PickUpItem();
            }
        }
    }
}
