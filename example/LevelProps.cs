// Trigger areas and physics props, each beside the level's Keeper, Tramp and ground (LevelScene.Level), as the level
// scenes hold them: relays of trigger and collision messages, triggers the Tramp walks through (a legacy animation,
// a text fade, an FX, falling rocks), props that fall and are put back when the Tramp respawns, hinge joints restored,
// and areas that change how the Tramp's input points and the sun's ray are read.
using System;
using PRIRALIX;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Scenes of the trigger areas and the physics props.
    /// </summary>
    public static class LevelProps
    {
        #region Scenes
        public const string PropsScene = "Props_Props";
        public const string InputScene = "Props_Input";

        /// <summary>
        /// Layer of the rocks that fall into the crate and onto the plate.
        /// </summary>
        public const int RockLayer = 20;

        /// <summary>
        /// Save name of the hint text faded in once.
        /// </summary>
        public const string HintSave = "Props_HintFaded";

        /// <summary>
        /// Registers the scenes (build indexes 110 to 119).
        /// </summary>
        public static void Register()
        {
            Host.RegisterScene(PropsScene, 110, BuildProps);
            Host.RegisterScene(InputScene, 111, BuildInput);
        }

        private static GameObject Box(string sName, Vector3 v3Position, Vector3 v3Size, bool bTrigger, params Type[] aoTypes)
        {
            GameObject oObject = SceneKit.Obj(sName, null, aoTypes);
            BoxCollider oBox = oObject.GetComponent<BoxCollider>() ?? oObject.AddComponent<BoxCollider>();
            oObject.transform.position = v3Position;
            oBox.size = v3Size;
            oBox.isTrigger = bTrigger;
            return oObject;
        }

        private static GameObject Area(string sName, float fX, params Type[] aoTypes)
        {
            return Box(sName, new Vector3(fX, 1.0f, 0.0f), new Vector3(1.0f, 2.0f, 2.0f), true, aoTypes);
        }

        private static Rigidbody Body(string sName, Vector3 v3Position, bool bRendered, params Type[] aoTypes)
        {
            Type[] aoAll = new Type[aoTypes.Length + (bRendered ? 3 : 2)];
            aoAll[0] = typeof(BoxCollider);
            aoAll[1] = typeof(Rigidbody);
            if (bRendered)
            {
                aoAll[2] = typeof(MeshRenderer);
            }
            aoTypes.CopyTo(aoAll, aoAll.Length - aoTypes.Length);
            return Box(sName, v3Position, Vector3.one, false, aoAll).GetComponent<Rigidbody>();
        }

        private static LayerMask Tramp
        {
            get { return 1 << LevelScene.TrampLayer; }
        }
        #endregion

        #region Props
        /// <summary>
        /// Ground from -10 to 40, the first spawn point at 0, the second at 22 and spikes at 28. Left of the start: a crate
        /// (TriggeredWith, TriggeredWithStay, SoundTriggered; x -6 to -4) that rocks of the rock layer fall into, a plate
        /// at its bottom (CollidedWithColliders watching RockA, CollidedWith), and RockA and RockB (a DontKill rock) high
        /// above, let fall when the Tramp walks into the area at -2 (RigidbodyEnabler; put back on respawn). On the way
        /// right: a door whose legacy animation plays (5), a hint text faded in once (7), an FX the Tramp carries
        /// through (9), a loose rock (tagged Rock) released (ActivateRigidBodyTrigger, 11) into the relay area there
        /// (by the Tramp's layer, by the Rock tag, by the Tramp), a boulder (13), a crate with gravity (15), a PRIRALIX
        /// stone with gravity (17), a rock with gravity in normal mode (19), all falling to the ground, and at 25 a plank
        /// hinged to a post (HingeJointRestore) that a rock breaks off, let fall when the Tramp walks into the area at
        /// 24. A probe on the Tramp shows
        /// "HighView" once it rises above 0.5.
        /// </summary>
        private static void BuildProps()
        {
            LevelScene.Level(() =>
            {
                LevelScene.Ground("Ground", new Vector3(-10.0f, 0.0f, 0.0f), new Vector3(40.0f, 0.0f, 0.0f));
                SpawnPoint oSecond = LevelScene.SpawnPoint("SpawnPoint_02", new Vector3(22.0f, 0.0f, 0.0f), false, null);
                LevelScene.SpawnPoint("SpawnPoint", Vector3.zero, true, oSecond);
                ToolScenes.AudioManager(null);
                LevelMoves.KillObject<KillObject>("Spikes", new Vector3(28.0f, 0.5f, 0.0f));
                Relays();
                Triggers();
                Falling();
            });
        }

        private static void Relays()
        {
            Rigidbody oRockA = Body("RockA", new Vector3(-4.5f, 8.0f, 0.0f), false);
            Rigidbody oRockB = Body("RockB", new Vector3(-5.5f, 6.0f, 0.0f), false, typeof(DontKill));
            oRockA.gameObject.layer = RockLayer;
            oRockA.gameObject.tag = "Rock";
            oRockB.gameObject.layer = RockLayer;
            RigidbodyEnabler oRelease = LevelScene.Keep(Area("RockTrigger", -2.0f, typeof(RigidbodyEnabler)).GetComponent<RigidbodyEnabler>());
            Host.Set(oRelease, "m_oTriggerCollider", oRelease.GetComponent<BoxCollider>());
            Host.Set(oRelease, "m_lmLayerToTrigger", Tramp);
            Host.Set(oRelease, "m_aoRigidbody", new[] { oRockA, oRockB });
            GameObject oCrate = Box("Crate", new Vector3(-5.0f, 0.5f, 0.0f), new Vector3(2.0f, 1.0f, 1.0f), true, typeof(TriggeredWith), typeof(TriggeredWithStay), typeof(SoundTriggered));
            Host.Set(oCrate.GetComponent<TriggeredWith>(), "m_lmTriggeredWithLayer", (LayerMask)(1 << RockLayer));
            Host.Set(oCrate.GetComponent<TriggeredWithStay>(), "m_lmTriggeredWithLayer", (LayerMask)(1 << RockLayer));
            Host.Set(oCrate.GetComponent<SoundTriggered>(), "m_oTriggeredWith", oCrate.GetComponent<TriggeredWith>());
            GameObject oPlate = Box("Plate", new Vector3(-5.0f, 0.25f, 0.0f), new Vector3(2.0f, 0.5f, 1.0f), false, typeof(CollidedWithColliders), typeof(CollidedWith));
            Host.Set(oPlate.GetComponent<CollidedWithColliders>(), "m_aoCollider", new System.Collections.Generic.List<Collider> { oRockA.GetComponent<Collider>() });
            Host.Set(oPlate.GetComponent<CollidedWith>(), "m_lmCollidedWithLayer", (LayerMask)(1 << RockLayer));
        }

        private static void Triggers()
        {
            GameObject oDoor = SceneKit.Obj("Door", null, typeof(Animation));
            AnimationClip oClip = Host.Clip("DoorOpen", 1.0f, WrapMode.Once);
            oDoor.GetComponent<Animation>().AddClip(oClip, oClip.name);
            oDoor.GetComponent<Animation>().clip = oClip;
            PlayLegacyAnimationTrigger oPlay = Area("DoorTrigger", 5.0f, typeof(PlayLegacyAnimationTrigger)).GetComponent<PlayLegacyAnimationTrigger>();
            Host.Set(oPlay, "m_lmTrampLayer", Tramp);
            Host.Set(oPlay, "m_aoAnimation", new[] { oDoor.GetComponent<Animation>() });

            Text oHint = SceneKit.Obj("Hint", null, typeof(RectTransform), typeof(Text)).GetComponent<Text>();
            FadeTextTrigger oFade = LevelScene.Keep(Area("HintTrigger", 7.0f, typeof(FadeTextTrigger)).GetComponent<FadeTextTrigger>());
            Host.Set(oFade, "m_lmTrampLayer", Tramp);
            Host.Set(oFade, "m_aoTextToFade", new[] { oHint });
            Host.Set(oFade, "m_fFadeTime", 0.5f);
            Host.Set(oFade, "m_bResetAtBegin", true);
            Host.Set(oFade, "m_sSaveName", HintSave);

            GameObject oFX = SceneKit.Obj("Dust", null, typeof(ParticleSystem));
            oFX.transform.position = new Vector3(0.0f, 0.5f, 0.0f);
            Host.Set(LevelScene.Keep(Area("DustTrigger", 9.0f, typeof(TriggerFXByTramp)).GetComponent<TriggerFXByTramp>()), "m_oFX", oFX.GetComponent<ParticleSystem>());

            GameObject oView = SceneKit.Obj("HighView", null);
            oView.SetActive(false);
            GameObject oProbe = SceneKit.Obj("HeightProbe", LevelScene.CurrentKeeper.TrampTransform, typeof(ObjectsActivationOnHeight));
            Host.Set(oProbe.GetComponent<ObjectsActivationOnHeight>(), "m_aoObjects", new[] { oView });
            Host.Set(oProbe.GetComponent<ObjectsActivationOnHeight>(), "m_fMinHeight", 0.5f);
        }

        private static void Falling()
        {
            ActivateRigidBodyTrigger oRelease = LevelScene.Keep(Area("LooseRockTrigger", 11.0f, typeof(ActivateRigidBodyTrigger)).GetComponent<ActivateRigidBodyTrigger>());
            Host.Set(oRelease, "m_lmTrampLayer", Tramp);
            Rigidbody oLoose = Body("LooseRock", new Vector3(11.0f, 6.0f, 0.0f), false);
            oLoose.gameObject.tag = "Rock";
            Host.Set(oRelease, "m_aoRigidbodies", new[] { oLoose });
            Host.Set(oRelease, "m_bReset", true);
            GameObject oRelays = Area("RelayArea", 11.0f, typeof(TriggeredByLayer), typeof(TriggeredByTag), typeof(TriggeredByTrampWithStay));
            Host.Set(oRelays.GetComponent<TriggeredByLayer>(), "m_lmMask", Tramp);
            Host.Set(oRelays.GetComponent<TriggeredByTag>(), "m_sTag", "Rock");

            Host.Set(LevelScene.Keep(Body("Boulder", new Vector3(13.0f, 3.0f, 0.0f), true, typeof(Boulder)).GetComponent<Boulder>()), "m_bResetAtRespawn", true);
            LevelScene.Keep(Body("GravityCrate", new Vector3(15.0f, 3.0f, 0.0f), false, typeof(RigidbodyGravity)).GetComponent<RigidbodyGravity>());
            Body("GravityStone", new Vector3(17.0f, 3.0f, 0.0f), true, typeof(PRIRALIX.RigidbodyGravity));
            RigidbodyGravityNormalMode oNormal = LevelScene.Keep(Body("NormalModeRock", new Vector3(19.0f, 3.0f, 0.0f), true, typeof(RigidbodyGravityNormalMode)).GetComponent<RigidbodyGravityNormalMode>());
            Host.Set(oNormal, "m_oRigidbody", oNormal.GetComponent<Rigidbody>());
            Host.Set(oNormal, "m_bFreezeIfNotMoving", false);

            Rigidbody oPost = Body("Post", new Vector3(25.0f, 3.0f, 0.0f), false);
            oPost.isKinematic = true;
            Rigidbody oPlank = Body("Plank", new Vector3(26.0f, 3.0f, 0.0f), false, typeof(HingeJoint));
            ActivateRigidBodyTrigger oDrop = LevelScene.Keep(Area("PlankRockTrigger", 24.0f, typeof(ActivateRigidBodyTrigger)).GetComponent<ActivateRigidBodyTrigger>());
            Host.Set(oDrop, "m_lmTrampLayer", Tramp);
            Host.Set(oDrop, "m_aoRigidbodies", new[] { Body("PlankRock", new Vector3(26.0f, 8.0f, 0.0f), false) });
            HingeJoint oHinge = oPlank.GetComponent<HingeJoint>();
            oHinge.connectedBody = oPost;
            oHinge.anchor = new Vector3(-0.5f, 0.0f, 0.0f);
            oHinge.breakForce = 50.0f;
            HingeJointRestore oRestore = LevelScene.Keep(SceneKit.Obj("BridgeRestore", null, typeof(HingeJointRestore)).GetComponent<HingeJointRestore>());
            Host.Set(oRestore, "m_aoTargetGameobjects", new[] { oPlank });
            Host.Set(oRestore, "m_aoJoints", new[] { oHinge });
        }
        #endregion

        #region Input
        /// <summary>
        /// Ground from -10 to 30, the spawn point at 0 inside an area (-1.5 to 1.5) that lifts the Tramp's input points
        /// by 5 (InputPointOffset), the sun and its ray (LevelPowers.Celestial) and at 6 an area that moves the ray's
        /// plane to z = 3 (ChangeRayZTriggerArea).
        /// </summary>
        private static void BuildInput()
        {
            LevelScene.Level(() =>
            {
                LevelScene.Ground("Ground", new Vector3(-10.0f, 0.0f, 0.0f), new Vector3(30.0f, 0.0f, 0.0f));
                LevelScene.SpawnPoint("SpawnPoint", Vector3.zero, true, null);
                InputPointOffset oOffset = Box("PointOffset", new Vector3(0.0f, 1.0f, 0.0f), new Vector3(3.0f, 2.0f, 2.0f), true, typeof(InputPointOffset)).GetComponent<InputPointOffset>();
                Host.Set(oOffset, "m_lmTrampLayer", Tramp);
                Host.Set(oOffset, "m_oTrampInput", LevelScene.CurrentKeeper.TrampController.GetComponent<TrampPlayerInput>());
                Host.Set(oOffset, "m_fRightDirectionOffset", 5.0f);
                Host.Set(oOffset, "m_fLeftDirectionOffset", 5.0f);

                Sun oSun = Host.Get<Sun>(LevelPowers.Celestial(new Vector3(-8.0f, 8.0f, 30.0f)), "m_oSun");
                ChangeRayZTriggerArea oArea = LevelScene.Keep(Area("RayZArea", 6.0f, typeof(ChangeRayZTriggerArea)).GetComponent<ChangeRayZTriggerArea>());
                Host.Set(oArea, "m_lmTrampLayer", Tramp);
                Host.Set(oArea, "m_oSunRay", Host.Get<SunRay>(oSun, "m_oSunRay"));
                Host.Set(oArea, "m_fZToSet", 3.0f);
            });
        }
        #endregion
    }
}
