// Stand-in for the Humanoid Basics character asset: the humanoid, its emotes, its third-person
// controls and its camera system, as plain state that each call changes as its name says.
// No animation, no ragdoll physics and no camera rig.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Humanoid_Basics.Player
{
    [Serializable]
    public class Weapon
    {
        public Transform barrel;
    }

    public class HumanoidCore : MonoBehaviour
    {
        public enum Type
        {
            Player,
            Npc
        }

        public enum Status
        {
            Alive,
            Dead
        }

        public Type humanoidType = Type.Player;
        public Status humanoidStatus = Status.Alive;
        public Rigidbody rb;
        public Transform transformToRotate;
        public Animator playerAnimator;
        public Weapon currentWeapon;
        public float jumpForce = 5f;

        public bool grounded = true, inMoveState = true;
        public bool isAttacking, isAiming, isSwimming, isClimbing, isRunning, isCrouching, isRagdoll, equippedWeapon;
        public float xAxis, yAxis;
        public int weaponIndex, weaponUses, reloads;
        public Vector3 moveAxis;
        public Quaternion rotationAux = Quaternion.identity;

        public void ToggleRagdoll() => isRagdoll = !isRagdoll;
        public void SetStand() => isCrouching = false;
        public void SetCrouch() => isCrouching = true;
        public void SetXAxis(float value) => xAxis = value;
        public void SetYAxis(float value) => yAxis = value;
        public void PlayerRun(bool run) => isRunning = run;
        public void ToggleRun() => isRunning = !isRunning;
        public void SetAim(bool aim) => isAiming = aim;
        public void ToggleAim() => isAiming = !isAiming;
        public void ToggleWeapon() => equippedWeapon = !equippedWeapon;
        public void UseWeapon() => weaponUses++;
        public void ReloadWeapon() => reloads++;
        public void SwitchWeapon(int index) => weaponIndex = index;

        public void Jump()
        {
            if (grounded)
            {
                grounded = false;
                rb.AddForce(Vector3.up * jumpForce, ForceMode.VelocityChange);
            }
        }
    }

    [Serializable]
    public class EmoteAnimation
    {
        public float animLength;
    }

    public class HumanoidEmotes : MonoBehaviour
    {
        public List<EmoteAnimation> animationList;
        public int playingEmote = -1;

        public void PlayEmote(int index) => playingEmote = index;
    }

    public class HumanoidEquipment : MonoBehaviour
    {
    }

    public class HumanoidPickup : MonoBehaviour
    {
        public bool automaticPickup;
        public int pickedUp;

        public void PickUpItem() => pickedUp++;
    }

    public class ThirdPersonControls : MonoBehaviour
    {
        public enum RunMode
        {
            Hold,
            Toggle
        }

        public enum AimMode
        {
            Hold,
            Toggle
        }

        public HumanoidCore humanoidCore;
        public HumanoidEmotes humanoidEmotes;
        public HumanoidEquipment humanoidEquipment;
        public HumanoidPickup humanoidPickup;
        public Core.Helpers.CameraSystem cameraCore;
        public bool loadedEquipmentPlugin, loadedPickupPlugin, useDebug;
        public Vector2 movementAxis;
        public RunMode runMode = RunMode.Hold;
        public AimMode aimMode = AimMode.Hold;

        public KeyCode jumpKey = KeyCode.JoystickButton0;
        public KeyCode crouchKey = KeyCode.C;
        public KeyCode runKey = KeyCode.JoystickButton8;
        public KeyCode aimKey = KeyCode.Mouse1;
        public KeyCode shootKey = KeyCode.Mouse0;
        public KeyCode equipWeaponKey = KeyCode.Q;
        public KeyCode reloadKey = KeyCode.X;
        public KeyCode pickUpWeaponKey = KeyCode.F;
        public KeyCode[] keyCodes = { KeyCode.F1, KeyCode.F2 };
        public KeyCode[] numKeys = { KeyCode.Keypad1, KeyCode.Keypad2, KeyCode.Keypad3, KeyCode.Keypad4 };
    }
}

namespace Humanoid_Basics.Core.Helpers
{
    public class CameraSystem : MonoBehaviour
    {
        public static CameraSystem Instance;

        public GameObject cameraObject;
        public Transform zoomTarget;
        public bool zoomingIn;
        public float shakeAmount;
        private float zoomEnd;

        private void Awake()
        {
            Instance = this;
        }

        private void Update()
        {
            if (zoomingIn && Time.time >= zoomEnd)
            {
                zoomingIn = false;
            }
        }

        public void ZoomIn(float duration, Transform target = null)
        {
            zoomingIn = true;
            zoomTarget = target;
            zoomEnd = Time.time + duration;
        }

        public void ZoomOut(float duration)
        {
            zoomingIn = false;
            zoomTarget = null;
        }

        public void ShakeCamera(float amount) => shakeAmount = amount;
    }
}
