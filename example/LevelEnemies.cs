// The enemies' levels, made in code as Unity would load them: LevelScene.Level (Keeper, managers, camera, HUD, Tramp)
// with ground, a spawn point and one enemy as its prefab holds it (rock, crystal, shadow, final boss with the ending),
// each with the Animator graph whose states and triggers its code uses.
using System;
using System.Collections.Generic;
using System.Reflection;
using PRIRALIX;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The enemies' levels and prefabs.
    /// </summary>
    public static class LevelEnemies
    {
        #region Scenes
        public const string RockScene = "Enemies_Rock";
        public const string CrystalScene = "Enemies_Crystal";
        public const string ShadowScene = "Enemies_Shadow";
        public const string FinalBossScene = "Enemies_FinalBoss";

        /// <summary>
        /// Layers: the rock bullets (the Tramp dies of their impact), the props that kill enemies, the boss's shields and
        /// the rock's own collider (rock bullets pass them).
        /// </summary>
        public const int EnemyRockLayer = 16;
        public const int PropLayer = 15;
        public const int IgnoreBoulderLayer = 27;

        /// <summary>
        /// Registers the enemies' levels (build indexes from 70).
        /// </summary>
        public static void Register()
        {
            Host.RegisterScene(RockScene, 70, () => Level(() => Rock(new Vector3(8.0f, 1.0f, 0.0f))));
            Host.RegisterScene(CrystalScene, 71, () => Level(() => { Crystal(new Vector3(9.0f, 0.0f, 0.0f)); LooseProp(new Vector3(6.5f, 6.0f, 0.0f), -1.5f); }));
            Host.RegisterScene(ShadowScene, 72, () => Level(() => { Sky(); Shadow(new Vector3(6.0f, 1.0f, 0.0f), new Vector3(12.0f, 1.0f, 0.0f)); }));
            Host.RegisterScene(FinalBossScene, 73, () => Level(() => { Sky(); Ending(FinalBoss(new Vector3(12.0f, 5.0f, 2.0f))); }));
        }

        /// <summary>
        /// A level: ground from x = -10 to 30, the first spawn point at 0, the AudioManager the boot scene keeps (and the
        /// camera's listener), the Tramp dying of rock bullets and props, and the enemy.
        /// </summary>
        private static void Level(Action oContent)
        {
            LevelScene.Level(() =>
            {
                LevelScene.Ground("Ground", new Vector3(-10.0f, 0.0f, 0.0f), new Vector3(30.0f, 0.0f, 0.0f));
                LevelScene.SpawnPoint("SpawnPoint", Vector3.zero, true, null);
                ToolScenes.AudioManager(null);
                UnityEngine.Camera.main.gameObject.AddComponent<AudioListener>();
                SceneKit.Set(Keeper.TrampController.GetComponent<CollidedWith>(), "m_lmCollidedWithLayer", Mask(EnemyRockLayer, PropLayer));
                oContent();
            });
        }

        /// <summary>
        /// The celestial power: the sun with its ray and the moon at (-8, 8, 30) from the camera, the sun/moon manager.
        /// </summary>
        private static void Sky()
        {
            Sun oSun = SkyBody<Sun>("Sun", LevelPowers.SunLayer);
            SceneKit.Set(oSun, "m_iSunLayer", Mask(LevelPowers.SunLayer), "m_fMaxRotation", 80.0f, "m_oGodSFX", Fx("GodSFX", oSun.transform),
                "m_oSunSFX", Fx("SunSFX", oSun.transform), "m_oActiveSunSFX", Fx("ActiveSunSFX", oSun.transform));
            SunRay oRay = LevelScene.Keep(Obj("SunRay", null).AddComponent<SunRay>());
            SceneKit.Set(oRay, "m_oSun", oSun, "m_iSunLayer", Mask(LevelPowers.SunLayer), "m_oSunRayReferencePoint", Obj("SunRayPoint", oSun.transform).transform,
                "m_oRayGraphic", Obj("RayGraphic", oRay.transform, typeof(MeshRenderer)), "m_lmRayCollisionLayerMask", Mask(LevelPowers.SunRayLayer),
                "m_oBaseRayParticle", Fx("RayBase", oRay.transform), "m_oEndRayParticle", Fx("RayEnd", oRay.transform));
            SceneKit.Set(oSun, "m_oSunRay", oRay);
            Moon oMoon = SkyBody<Moon>("Moon", LevelPowers.MoonLayer);
            SceneKit.Set(oMoon, "m_iMoonLayer", Mask(LevelPowers.MoonLayer), "m_oMoonSFX", Obj("MoonSFX", oMoon.transform), "m_oGodMoonSFX", Fx("GodMoonSFX", oMoon.transform));
            GameObject oSky = Obj("Sky", UnityEngine.Camera.main.transform, typeof(MeshRenderer));
            AnimationCurve acLinear = new AnimationCurve(new Keyframe(0.0f, 0.0f), new Keyframe(1.0f, 1.0f));
            SunMoonManager oManager = LevelScene.Keep(Obj("SunMoonManager", null).AddComponent<SunMoonManager>());
            SceneKit.Set(oManager, "m_oSun", oSun, "m_oMoon", oMoon, "m_vOutPositionLeft", new Vector3(-40.0f, 0.0f, 0.0f), "m_vOutPositionRight", new Vector3(40.0f, 0.0f, 0.0f),
                "m_fAnimationSpeed", 40.0f, "m_acFogActivation", acLinear, "m_acFogDeactivation", acLinear, "m_oSkyRenderer", oSky.GetComponent<MeshRenderer>(),
                "m_oStars", Fx("Stars", oSky.transform));
            CelestialPower oPower = LevelScene.Keep(Obj("CelestialPower", Keeper.GPManager.transform).AddComponent<CelestialPower>());
            SceneKit.Set(oPower, "m_ePowerType", EPower.CELESTIAL, "m_oSunMoonManager", oManager, "m_oSun", oSun, "m_oMoon", oMoon);
            SceneKit.Set(Keeper.GPManager, "m_oCelestialPower", oPower);
        }

        private static T SkyBody<T>(string sName, int iLayer) where T : BaseComponent
        {
            GameObject oObject = Obj(sName, UnityEngine.Camera.main.transform, typeof(SphereCollider), typeof(MeshRenderer), typeof(T));
            oObject.layer = iLayer;
            oObject.transform.localPosition = new Vector3(-8.0f, 8.0f, 30.0f);
            oObject.GetComponent<SphereCollider>().radius = 1.5f;
            return LevelScene.Keep(oObject.GetComponent<T>());
        }
        #endregion

        #region Rock
        /// <summary>
        /// The rock enemy floating at a position between path points 2 to each side, its aggro area 6 to each side (the
        /// rock faces along x, its local z), its solid collider on a layer its bullets pass, two rock bullets on its back
        /// and the states its controller lists.
        /// </summary>
        public static FSMRockController Rock(Vector3 v3Position)
        {
            Transform oContainer = Obj("EnemyRock", null).transform;
            GameObject oRock = Obj("Rock", oContainer, typeof(Animator), typeof(CharRotation), typeof(CharMoveOnAxe), typeof(CharCollision),
                typeof(ColorMultLerp), typeof(EnemyRockAnimationEventsNew), typeof(FSMRockController));
            oRock.transform.position = v3Position;
            Dictionary<string, object> dicLinks = Enemy(oRock, RockGraph(), Path(oContainer, v3Position, 2.0f));
            ((GameObject)dicLinks["m_oCharMesh"]).GetComponent<Renderer>().sharedMaterial.SetColor("_MultColor", Color.white);
            Add(dicLinks, "m_oTriggByLayer", Box("DieTrigger", oRock.transform, 0, true, new Vector3(0.0f, 0.8f, 0.0f), new Vector3(1.5f, 0.5f, 1.5f)).gameObject.AddComponent<TriggeredWith>(),
                "m_oTriggByTramp", Box("AggroArea", oRock.transform, 0, true, Vector3.zero, new Vector3(4.0f, 6.0f, 12.0f)).gameObject.AddComponent<TriggeredByTrampWithStay>(),
                "m_oCollider", Box("Collider", oRock.transform, IgnoreBoulderLayer, false, Vector3.zero, Vector3.one * 1.5f),
                "m_oCoreTrigger", Box("CoreTrigger", oRock.transform, 0, true, Vector3.zero, Vector3.one),
                "m_oHitTrigger", Box("HitTrigger", oRock.transform, 0, true, Vector3.zero, Vector3.one * 1.2f),
                "m_oPlatformGrab", Obj("PlatformGrab", oRock.transform), "m_oSFXPosition", oRock.transform, "m_fxMain", Fx("FXMain", oRock.transform), "m_FXRockBullet", Fx("FXRockBullet", oRock.transform),
                "m_oRock", new[] { Bullet("RockBullet_0", oRock.transform, new Vector3(0.0f, 1.6f, 0.5f)), Bullet("RockBullet_1", oRock.transform, new Vector3(0.0f, 1.6f, -0.5f)) },
                "m_fMaxShotDistance", 5.0f, "m_fDelayTimeBetweenHits", 1.0f, "m_fForce", 200.0f);
            States(oRock, dicLinks, typeof(EnemyRockStateBoot), typeof(EnemyRockStateIdle), typeof(EnemyRockStateClosed), typeof(EnemyRockStateInsideAggroArea),
                typeof(EnemyRockStateWalk), typeof(EnemyRockStateHit), typeof(EnemyStateTurn), typeof(EnemyStateDead));
            SceneKit.Set(oRock.GetComponent<EnemyRockStateIdle>(), "m_fDelayTime", 3.0f, "mk_sGoToNextState", "ClosedFromIdle");
            SceneKit.Set(oRock.GetComponent<EnemyRockStateClosed>(), "m_fDelayTime", 2.0f, "mk_sGoToNextState", "IdleFromClosed");
            return oRock.GetComponent<FSMRockController>();
        }

        /// <summary>
        /// A rock bullet: a body at rest on the rock, hidden, flying straight once shot (no gravity), with its trail
        /// particles as first child.
        /// </summary>
        private static RockBullet Bullet(string sName, Transform oParent, Vector3 v3Place)
        {
            GameObject oBullet = Obj(sName, oParent, typeof(MeshRenderer), typeof(SphereCollider), typeof(Rigidbody), typeof(RockBullet));
            Fx("Trail", oBullet.transform);
            oBullet.layer = EnemyRockLayer;
            oBullet.transform.localPosition = v3Place;
            oBullet.GetComponent<SphereCollider>().radius = 0.3f;
            oBullet.GetComponent<Rigidbody>().mass = 10.0f;
            oBullet.GetComponent<Rigidbody>().isKinematic = true;
            oBullet.GetComponent<Rigidbody>().useGravity = false;
            return oBullet.GetComponent<RockBullet>();
        }

        /// <summary>
        /// The rock's graph: Boot, Idle and Closed in turns (after their delays), Inside the aggro area, Hit (it shoots,
        /// then manages the area again), Turn, Walk; "Die" and "Reset" from any state.
        /// </summary>
        private static AnimatorGraph RockGraph()
        {
            AnimatorGraph oGraph = Graph("Boot:EnemyRockBoot", "Idle:EnemyRockIdle", "Closed:EnemyRockClosed", "Inside:EnemyRockInsideAggroArea",
                "Walk:EnemyRockWalk", "Hit:EnemyRockHit:1.5", "Turn:EnemyTurn:0.5", "Dead:EnemyDead");
            SceneKit.On(oGraph, "Boot", "Respawn", "Idle");
            SceneKit.On(oGraph, "Idle", "InsideFromIdle", "Inside", "ClosedFromIdle", "Closed");
            SceneKit.On(oGraph, "Closed", "IdleFromClosed", "Idle");
            SceneKit.On(oGraph, "Inside", "TurnFromInside", "Turn", "HitFromInside", "Hit", "WalkFromInside", "Walk", "IdleFromInside", "Idle");
            SceneKit.On(oGraph, "Walk", "InsideFromWalk", "Inside", "TurnFromWalk", "Turn");
            SceneKit.On(oGraph, "Hit", "ManageAggroAreaFromHit", "Inside", "TurnFromHit", "Turn");
            oGraph.AddTransition("Hit", "Inside", 1.0f);
            oGraph.AddTransition("Turn", "Inside", 1.0f);
            oGraph.AddEvent("Turn", 0.45f, "FinishedTurn");
            oGraph.AddEvent("Hit", 1.06f, "ShootRock");
            return oGraph;
        }
        #endregion

        #region Crystal
        /// <summary>
        /// The crystal enemy standing at a position, walking between path points 3 to each side, with the trigger that
        /// touches the Tramp in front of it, the one falling props kill it through, its arm (a kill object its hit swings
        /// forward) and its states.
        /// </summary>
        public static FSMEnemyController Crystal(Vector3 v3Position)
        {
            Transform oContainer = Obj("EnemyCrystal", null).transform;
            GameObject oCrystal = Obj("Crystal", oContainer, typeof(Animator), typeof(CharRotation), typeof(CharMoveOnAxe), typeof(CharGravity),
                typeof(CharCollision), typeof(EnemyCrystalAnimationEventsNew), typeof(FSMEnemyController));
            oCrystal.transform.position = v3Position;
            Dictionary<string, object> dicLinks = Enemy(oCrystal, CrystalGraph(), Path(oContainer, v3Position, 3.0f));
            Box("Arm", oCrystal.transform, 0, true, Vector3.up, new Vector3(2.0f, 0.6f, 0.4f)).gameObject.AddComponent<KillObject>();
            Add(dicLinks, "m_oTriggByLayer", Box("DieTrigger", oCrystal.transform, 0, true, new Vector3(0.0f, 2.2f, 0.0f), new Vector3(1.0f, 0.4f, 1.0f)).gameObject.AddComponent<TriggeredWith>(),
                "m_oTriggByTramp", Box("TouchTrigger", oCrystal.transform, 0, true, new Vector3(0.0f, 1.0f, 0.5f), new Vector3(1.0f, 2.0f, 1.4f)).gameObject.AddComponent<TriggeredByTrampWithStay>(),
                "m_oCollider", Box("Collider", oCrystal.transform, 0, false, Vector3.up, new Vector3(1.0f, 2.0f, 1.0f)), "m_oTransform", oCrystal.transform,
                "m_oSkinnedMesh", dicLinks["m_oCharMesh"], "m_oSFXPosition", oCrystal.transform, "m_lmGravityCollisionLayer", Mask(LevelScene.GroundLayer),
                "m_fGravity", -50.0f, "m_fDelayTime", 1.0f, "mk_sGoToNextState", "WalkFromDelay");
            States(oCrystal, dicLinks, typeof(EnemyStateBoot), typeof(EnemyStateDelay), typeof(EnemyStateWalk), typeof(EnemyStateTurn), typeof(EnemyStateHit),
                typeof(EnemyStateDead), typeof(EnemyStateEmpty));
            return oCrystal.GetComponent<FSMEnemyController>();
        }

        /// <summary>
        /// A prop held at a position (above the end of the crystal's path where it turns), let fall when the Tramp walks
        /// into the area at fX.
        /// </summary>
        private static void LooseProp(Vector3 v3Position, float fX)
        {
            BoxCollider oProp = Box("LooseProp", null, PropLayer, false, Vector3.zero, Vector3.one);
            oProp.transform.position = v3Position;
            ActivateRigidBodyTrigger oRelease = LevelScene.Keep(Area("PropTrigger", fX, typeof(ActivateRigidBodyTrigger)).GetComponent<ActivateRigidBodyTrigger>());
            SceneKit.Set(oRelease, "m_lmTrampLayer", Mask(LevelScene.TrampLayer), "m_aoRigidbodies", new[] { oProp.gameObject.AddComponent<Rigidbody>() });
        }

        /// <summary>
        /// The crystal's graph: Boot, a wait (Delay) and Walk; at the end of its path Turn and wait again; touching the
        /// Tramp, Hit (its arm swung 1.6 forward); "Die" (then it rests, Empty) and "Reset" from any state.
        /// </summary>
        private static AnimatorGraph CrystalGraph()
        {
            AnimatorGraph oGraph = Graph("Boot:EnemyBoot", "Delay:EnemyDelay", "Walk:EnemyWalk", "Turn:EnemyTurn", "Hit:EnemyHit", "Dead:EnemyDead", "Empty:EnemyEmpty");
            SceneKit.On(oGraph, "Boot", "Respawn", "Delay");
            SceneKit.On(oGraph, "Delay", "WalkFromDelay", "Walk");
            SceneKit.On(oGraph, "Walk", "TurnFromWalk", "Turn", "HitFromWalk", "Hit");
            oGraph.AddTransition("Turn", "Delay", 1.0f);
            oGraph.AddTransition("Hit", "Walk", 1.0f);
            oGraph.AddTransition("Dead", "Empty", 1.0f);
            oGraph.AddEvent("Walk", 0.25f, "PlayWalkLeft");
            oGraph.AddEvent("Walk", 0.75f, "PlayWalkRight");
            oGraph.AddEvent("Turn", 0.9f, "FinishedTurn");
            oGraph.AddEvent("Hit", 0.4f, "PlayHit");
            oGraph.AddBoneMotion("Hit", "Arm", new Vector3(0.0f, 0.0f, 1.6f));
            return oGraph;
        }
        #endregion

        #region Shadow
        /// <summary>
        /// The shadow enemy floating between two path points, its aggro and limit areas (2 beyond the path), the kill
        /// collider it hits with (in front of it) and the trigger the sun's ray kills it through.
        /// </summary>
        public static EnemyShadow Shadow(Vector3 v3From, Vector3 v3To)
        {
            Transform oContainer = Obj("EnemyShadow", null).transform;
            Vector3 v3Size = new Vector3(Mathf.Abs(v3To.x - v3From.x) + 4.0f, 4.0f, 4.0f);
            BoxCollider oAggro = Box("AggroArea", oContainer, 0, true, Vector3.zero, v3Size);
            BoxCollider oLimit = Box("LimitArea", oContainer, 0, true, Vector3.zero, v3Size);
            oAggro.transform.position = oLimit.transform.position = (v3From + v3To) * 0.5f;
            oLimit.gameObject.AddComponent<EnemyShadowLimitArea>();
            GameObject oShadow = Obj("Shadow", oContainer, typeof(BaseMovement), typeof(EnemyShadowMove), typeof(BaseRotation), typeof(BaseCollision),
                typeof(EnemyShadowHit), typeof(EnemyShadow));
            oShadow.transform.position = v3From;
            GameObject oModel = Obj("Model", oShadow.transform, typeof(SkinnedMeshRenderer), typeof(Animator), typeof(EnemyShadow_Animation));
            AnimatorGraph oGraph = Graph("Base", "Walk", "Turn:1.2", "Hit", "Dead:2");
            foreach (string sState in new[] { "Walk", "Turn", "Hit", "Dead" })
            {
                oGraph.AddAnyStateTransition(sState, false, AnimatorGraph.Trigger(sState == "Dead" ? "Die" : sState));
            }
            oModel.GetComponent<Animator>().runtimeAnimatorController = oGraph;
            BoxCollider oKill = Box("KillCollider", oShadow.transform, 0, true, new Vector3(0.0f, 0.0f, 0.8f), new Vector3(1.0f, 1.0f, 1.6f));
            oKill.gameObject.AddComponent<KillObject>();
            BoxCollider oDead = Box("DeadTrigger", oShadow.transform, LevelPowers.SunRayLayer, true, Vector3.zero, Vector3.one);
            oDead.gameObject.AddComponent<EnemyShadowHitTrigger>();
            EnemyShadow oEnemy = oShadow.GetComponent<EnemyShadow>();
            Fill(oContainer, Links("m_oRootObj", oShadow, "m_oMove", oShadow.GetComponent<EnemyShadowMove>(), "m_oCollision", oShadow.GetComponent<BaseCollision>(),
                "m_oCollider", Box("Collider", oShadow.transform, 0, true, Vector3.zero, Vector3.one), "m_oRotation", oShadow.GetComponent<BaseRotation>(),
                "m_oHit", oShadow.GetComponent<EnemyShadowHit>(), "m_v3MinSpeed", Vector3.one * 0.5f, "m_v3MaxSpeed", Vector3.one * 2.0f,
                "m_v3Acceleration", Vector3.one * 4.0f, "m_v3Deceleration", Vector3.one * 4.0f, "m_v3FollowSpeed", Vector3.one * 3.0f,
                "m_oRotationCenter", Obj("RotationCenter", oShadow.transform), "m_lmCollisionLayerMask", Mask(LevelScene.GroundLayer), "m_fHitDistance", 1.5f,
                "m_aoPaths", Serialized(typeof(EnemyShadow), "Path", 1, "m_aoPathPoints", new[] { Point("PathPoint_0", oContainer, v3From), Point("PathPoint_1", oContainer, v3To) }),
                "m_aoKillColliders", new Collider[] { oKill }, "m_oEnemyShadowAnimation", oModel.GetComponent<EnemyShadow_Animation>(), "m_oAggroArea", oAggro,
                "m_oEnemyDeadTrigger", oDead, "m_oEnemyShadowLimitArea", oLimit.GetComponent<EnemyShadowLimitArea>(), "m_fKeepSamePathChance", 1.0f,
                "m_oEnemyShadowSFXDeath", Fx("SFXDeath", oShadow.transform), "m_oEnemyShadowSFXBody", Fx("SFXBody", oShadow.transform),
                "m_oAnimator", oModel.GetComponent<Animator>(), "m_oEnemyRotation", oShadow.GetComponent<BaseRotation>(), "m_oEnemyShadow", oEnemy,
                "m_oEnemyShadowHit", oShadow.GetComponent<EnemyShadowHit>(), "m_oEnemyShadowRenderer", oModel.GetComponent<SkinnedMeshRenderer>()));
            return oEnemy;
        }
        #endregion

        #region Final boss
        /// <summary>
        /// The final boss at a position: its eyes 1.5 to each side at z = 0 under the sun, its rocks' shield holding four
        /// rock bullets, its head (which attacks from 4 above the ground; the rift power's rift, dragged under it, breaks
        /// it), its crystals orbiting in front of it, the area at x = 4 that starts its activation cinematic and the one at
        /// 6 its attacks, the puzzle core whose ascension leads here and the spawn point of its area (x = 3).
        /// </summary>
        public static FinalBoss FinalBoss(Vector3 v3Position)
        {
            GameObject oBoss = Obj("FinalBoss", null, typeof(FinalBoss));
            oBoss.transform.position = v3Position;
            GameObject oModel = Obj("Model", oBoss.transform, typeof(Animator), typeof(FinalBoss_Animation), typeof(FinalBoss_AnimationEvents));
            oModel.GetComponent<Animator>().runtimeAnimatorController = FinalBossGraph();
            GameObject oRocks = Obj("FinalBoss_Rocks", Obj("RocksParent", oBoss.transform).transform, typeof(Animation), typeof(FinalBoss_Rocks));
            AnimationClip oClip = Host.Clip("FinalBoss_RocksActivation", 1.0f, WrapMode.Once);
            oRocks.GetComponent<Animation>().AddClip(oClip, oClip.name);
            oRocks.GetComponent<Animation>().clip = oClip;
            GameObject oCore = Obj("PuzzleCore", null, typeof(Animator), typeof(PuzzleCore));
            oCore.GetComponent<Animator>().runtimeAnimatorController = new AnimatorGraph().AddState("Boot", 1.0f, true, new BootPuzzleCoreMachineState());
            SceneKit.Set(oCore.GetComponent<PuzzleCore>(), "m_oAnimator", oCore.GetComponent<Animator>());
            Dictionary<string, object> dicLinks = Links("m_oFinalBoss", oBoss.GetComponent<FinalBoss>(), "m_oAnimator", oModel.GetComponent<Animator>(),
                "m_oFinalBoss_Animation", oModel.GetComponent<FinalBoss_Animation>(), "m_oFinalBoss_Rocks", oRocks.GetComponent<FinalBoss_Rocks>(),
                "m_oFinalBossRocksAnim", oRocks.GetComponent<Animation>(), "m_oLeftEye", Eye("LeftEye", oBoss, -1.5f), "m_oRightEye", Eye("RightEye", oBoss, 1.5f),
                "m_fTimeWaitAfterRockBulletHideTwoEyes", new[] { 1.0f, 1.5f }, "m_fTimeWaitAfterRockBulletHideOneEyes", new[] { 1.0f },
                "m_oFinalBossSpawnPoint", LevelScene.SpawnPoint("SpawnPoint_FinalBoss", new Vector3(3.0f, 0.0f, 0.0f), false, null),
                "m_psLeftEye", Fx("LeftEyeFX", oBoss.transform), "m_psRightEye", Fx("RightEyeFX", oBoss.transform), "m_psLeftEyeComb", Fx("LeftEyeCombFX", oBoss.transform),
                "m_psRightEyeComb", Fx("RightEyeCombFX", oBoss.transform), "m_fDelayBeforeDie", 1.0f, "m_fTimeBeforeFirstAttack", 1.0f, "m_fTimeBeforeAttack", 1.0f,
                "m_oPuzzleCore", oCore.GetComponent<PuzzleCore>(), "m_lmIgnoreBoulder", Mask(LevelScene.TrampLayer));
            Add(dicLinks, "m_oFinalBossStartTrigger", Area("FinalBossStartTrigger", 4.0f, typeof(FinalBossStartTrigger)), "m_oFinalBossStartCinematic", Cinematic("FinalBossStartCinematic",
                Action<FinalBossActivationTriggerAnimAction>(false, "m_fDelayFinalBossRocksAnimTime", 1.0f), Action<FinalBossActivateAction>(true)),
                "m_oFinalBossActivateTrigger", Area("FinalBossActivateTrigger", 6.0f, typeof(FinalBossActivateTrigger)));
            Rocks(oRocks, dicLinks);
            Head(oBoss.transform, dicLinks);
            Crystals(v3Position, dicLinks);
            foreach (GameObject oRoot in new[] { oBoss, oCore, GameObject.Find("FinalBoss_Crystals"), GameObject.Find("FinalBossStartCinematic"),
                (GameObject)dicLinks["m_oFinalBossStartTrigger"], (GameObject)dicLinks["m_oFinalBossActivateTrigger"] })
            {
                Fill(oRoot.transform, dicLinks);
            }
            return oBoss.GetComponent<FinalBoss>();
        }

        private static GameObject Eye(string sName, GameObject oBoss, float fX)
        {
            GameObject oEye = Obj(sName, oBoss.transform, typeof(SphereCollider), typeof(FinalBossHitTrigger));
            oEye.layer = LevelPowers.SunRayLayer;
            oEye.transform.position = new Vector3(oBoss.transform.position.x + fX, oBoss.transform.position.y + 0.5f, 0.0f);
            oEye.GetComponent<SphereCollider>().isTrigger = true;
            oEye.GetComponent<SphereCollider>().radius = 0.5f;
            return oEye;
        }

        /// <summary>
        /// The rocks: a shield turning around the face with four rock bullets (two shot per eye), the face's fake
        /// shield, the wind and the explosions.
        /// </summary>
        private static void Rocks(GameObject oRocks, Dictionary<string, object> dicLinks)
        {
            GameObject oShield = Shield("RocksShield", oRocks.transform, new Vector3(6.0f, 6.0f, 1.0f));
            RockBullet[] aoBullets = new RockBullet[4];
            ParticleSystem[] aoExplosions = new ParticleSystem[4];
            for (int i = 0; i < 4; ++i)
            {
                aoBullets[i] = Bullet("BossRockBullet_" + i, oShield.transform, Quaternion.Euler(0.0f, 0.0f, 90.0f * i) * Vector3.left * 2.5f);
                aoExplosions[i] = Fx("RockExplosionFX_" + i, oRocks.transform);
            }
            Array aoMoves = Serialized(typeof(FinalBoss_Rocks), "MoveShootPoint", 2, "m_fMoveToShootPointTime", 0.2f, "m_fMoveFromShootPointTime", 0.2f);
            Add(dicLinks, "m_aoCanShotRockBulletForLeftEye", new[] { aoBullets[0], aoBullets[1] }, "m_aoCanShotRockBulletForRightEye", new[] { aoBullets[2], aoBullets[3] },
                "m_aoMoveShootPointTwoEyes", aoMoves, "m_aoMoveShootPointOneEye", aoMoves, "m_rSFX_RocksWind", Obj("RocksWind", oRocks.transform, typeof(MeshRenderer)).GetComponent<MeshRenderer>(),
                "m_apsSFX_Rock_Explosion", aoExplosions, "m_oFinalBoss_RocksShield", oShield.GetComponent<MeshCollider>(),
                "m_oFinalBoss_FaceFakeShield", Shield("FaceFakeShield", oRocks.transform, new Vector3(4.0f, 3.0f, 1.0f)).GetComponent<MeshCollider>(),
                "m_fAngularSpeedTwoEyes", 180.0f, "m_fAngularAccelerationTwoEyes", 360.0f, "m_fAngularDecelerationTwoEyes", 360.0f, "m_fForceShootRockBullet", 100.0f);
        }

        private static GameObject Shield(string sName, Transform oParent, Vector3 v3Size)
        {
            GameObject oShield = Obj(sName, oParent, typeof(MeshCollider));
            oShield.layer = IgnoreBoulderLayer;
            oShield.GetComponent<MeshCollider>().isTrigger = true;
            Host.MeshBounds(oShield.GetComponent<MeshCollider>(), Vector3.zero, v3Size);
            return oShield;
        }

        /// <summary>
        /// The head: it leaves the face for 4 above the Tramp, follows it along x and falls on it (its HeadDown clip
        /// lowers its pieces 3 under the head, HeadUp raises them back; the steering inside turns to look); the rift
        /// power's rift, lying at x = 12 too deep for the head until dragged up 2 and along up to 8 to the left, breaks it.
        /// </summary>
        private static void Head(Transform oBoss, Dictionary<string, object> dicLinks)
        {
            GameObject oObject = Obj("FinalBoss_Head", oBoss, typeof(FinalBoss_Head));
            Transform oHead = Obj("Head", oObject.transform).transform;
            GameObject oPieces = Obj("HeadPieces", oHead, typeof(Animation));
            Transform oStearing = Obj("HeadStearing", oPieces.transform).transform;
            foreach (string sClip in new[] { "HeadDown", "HeadUp", "HeadFloat" })
            {
                AnimationClip oClip = Host.Clip(sClip, 1.0f, sClip == "HeadFloat" ? WrapMode.Loop : WrapMode.Once);
                oPieces.GetComponent<Animation>().AddClip(oClip, sClip);
                dicLinks["m_o" + sClip] = oClip;
            }
            ((AnimationClip)dicLinks["m_oHeadDown"]).SetCurve("", typeof(Transform), "localPosition.y", new AnimationCurve(new Keyframe(0.0f, 0.0f), new Keyframe(1.0f, -3.0f)));
            ((AnimationClip)dicLinks["m_oHeadUp"]).SetCurve("", typeof(Transform), "localPosition.y", new AnimationCurve(new Keyframe(0.0f, -3.0f), new Keyframe(1.0f, 0.0f)));
            GameObject oCollider = Box("HeadCollider", oStearing, 0, true, Vector3.zero, Vector3.one * 1.5f).gameObject;
            oCollider.AddComponent<Rigidbody>().isKinematic = true;
            oCollider.AddComponent<BMHead>();
            SceneKit.Set(Keeper.GPManager.RiftPower, "m_iRiftLayer", Mask(LevelPowers.RiftLayer));
            GameObject oRift = LevelPowers.Rift("Rift", new Vector3(12.0f, -2.5f, 0.0f), new Vector2(-8.0f, 2.0f), 2.0f).gameObject;
            Add(dicLinks, "m_oBMask", oObject.GetComponent<FinalBoss_Head>(), "m_oFinalBoss_Head", oObject.GetComponent<FinalBoss_Head>(),
                "m_aoKillingObject", new List<GameObject> { oRift }, "m_aoRift", new List<GameObject> { oRift },
                "m_aoCharDieObjects", new List<GameObject> { Keeper.TrampTransform.GetComponentInChildren<CapsuleCollider>().gameObject },
                "m_oHeadDeadCollider", oCollider.GetComponent<BoxCollider>(), "m_oHeadPiecesContainer", oPieces, "m_oHead", oHead, "m_oHeadStearing", oStearing,
                "m_trHeadPosAndScale", oHead, "m_cBackToPlaceXFluctuation", new AnimationCurve(new Keyframe(0.0f, 0.0f), new Keyframe(1.0f, 0.0f)),
                "m_fYHeadStartPosition", 4.0f);
            Host.Set(oObject.GetComponent<FinalBoss_Head>(), "m_aoHeadChildrenToReset", new[] { oPieces.transform });
        }

        /// <summary>
        /// The crystals: three crystal lasers that come out of the boss, orbit in front of it and come to their attack
        /// points 2 above its center (the central one alone, then the side ones 3 to each side together) to shoot the
        /// Tramp; shielded (on the sun ray's layer) but while they attack.
        /// </summary>
        private static void Crystals(Vector3 v3Boss, Dictionary<string, object> dicLinks)
        {
            Vector3 v3Center = new Vector3(v3Boss.x, v3Boss.y, 0.0f);
            Transform oRoot = Obj("FinalBoss_Crystals", null, typeof(FinalBoss_Crystals)).transform;
            oRoot.position = v3Center;
            dicLinks["m_oFinalBoss_Crystals"] = oRoot.gameObject;
            Vector3[] av3Path = { new Vector3(-4.0f, 1.5f, 0.0f), new Vector3(0.0f, 4.0f, 0.0f), new Vector3(4.0f, 1.5f, 0.0f), new Vector3(0.0f, -1.0f, 0.0f), new Vector3(-4.0f, 1.5f, 0.0f) };
            dicLinks["m_atrPath"] = Array.ConvertAll(av3Path, v3 => Point("CrystalsPath", oRoot, v3Center + v3));
            foreach (string sSide in new[] { "1L", "2", "1R" })
            {
                Animation oAnimation = Obj("Crystal" + sSide, oRoot, typeof(Animation)).GetComponent<Animation>();
                oAnimation.AddClip(Host.Clip("Crystals" + sSide + "_Loop", 1.0f, WrapMode.Loop), "Crystals" + sSide + "_Loop");
                oAnimation.AddClip(Host.Clip("Crystals" + sSide + "_Open", 1.0f, WrapMode.Once), "Crystals" + sSide + "_Open");
                dicLinks["m_oCrystal" + sSide + "Animation"] = oAnimation;
            }
            string[] asSides = { "Central", "Left", "Right" };
            for (int i = 0; i < 3; ++i)
            {
                GameObject oLaser = Obj("CrystalLaser" + asSides[i], oRoot, typeof(Animation), typeof(FinalBoss_CrystalLaser));
                oLaser.transform.position = v3Center;
                oLaser.GetComponent<Animation>().AddClip(Host.Clip("FinalBoss_spikesDamage1", 1.0f, WrapMode.Once), "FinalBoss_spikesDamage1");
                Box("HitBySunCollider", oLaser.transform, LevelPowers.SunRayLayer, true, Vector3.zero, Vector3.one).gameObject.AddComponent<FinalBoss_CrystalLaserHitTrigger>();
                Fill(oLaser.transform, Links("m_oFinalBoss_CrystalLaser", oLaser.GetComponent<FinalBoss_CrystalLaser>(),
                    "m_oCrystalDeadCollider", Box("DeadCollider", oLaser.transform, LevelPowers.SunRayLayer, true, Vector3.zero, Vector3.one),
                    "m_aoCrystalRenderer", new Renderer[] { Obj("Pieces", oLaser.transform, typeof(MeshRenderer)).GetComponent<MeshRenderer>() },
                    "m_oHitBySunCollider", oLaser.transform.Find("HitBySunCollider").GetComponent<Collider>(),
                    "m_oTrampCollision", Keeper.TrampTransform.GetComponentInChildren<CapsuleCollider>(), "m_oRayGraphic", Obj("Ray", oLaser.transform, typeof(MeshRenderer)).transform,
                    "m_psDeath", Fx("DeathFX", oLaser.transform), "m_psGlowShot", Fx("GlowShotFX", oLaser.transform),
                    "m_oEndRayParticle", Fx("EndRayFX", oLaser.transform), "m_psGlowShield", Fx("GlowShieldFX", oLaser.transform), "m_oGlowShield", Obj("GlowShield", oLaser.transform),
                    "m_lmLaserLayerMask", Mask(LevelScene.TrampLayer, LevelScene.GroundLayer), "m_aoHeadChildrenToReset", new Transform[0],
                    "m_aoCrystalLaserShootSequence", Serialized(typeof(FinalBoss_CrystalLaser), "CrystalLaserShootSequence", 1)));
                dicLinks["m_oFinalBoss_" + asSides[i] + "CrystalLaser"] = oLaser.GetComponent<FinalBoss_CrystalLaser>();
                dicLinks["m_oPointOnPath" + asSides[i]] = Obj("PointOnPath" + asSides[i], oRoot);
                dicLinks["m_oInitPoint" + asSides[i]] = Point("InitPoint" + asSides[i], oRoot, v3Center + new Vector3(new[] { 0.0f, -2.0f, 2.0f }[i], 2.0f, 0.0f)).gameObject;
            }
            Add(dicLinks, "m_o3CrystalAttackPoint", Point("AttackPoint3", oRoot, v3Center + Vector3.up * 2.0f).gameObject,
                "m_o2CrystalAttackPointOnLeft", Point("AttackPoint2Left", oRoot, v3Center + new Vector3(-3.0f, 2.0f, 0.0f)).gameObject,
                "m_o2CrystalAttackPointOnRight", Point("AttackPoint2Right", oRoot, v3Center + new Vector3(3.0f, 2.0f, 0.0f)).gameObject,
                "m_o1CrystalAttackPoint", Point("AttackPoint1", oRoot, v3Center + Vector3.up * 2.0f).gameObject,
                "m_fTimeWaitBeforeMoveToSpinningPos", 0.5f, "m_fTimeWaitBeforeStartSpinning", 0.5f, "m_fTime3CrystalsLoop", 2.0f, "m_fTime2CrystalsLoop", 2.0f,
                "m_fTime1CrystalLoop", 2.0f, "m_fTimeChangeTimeCrystalsLoop", 0.5f, "m_iFirstLoopBeforeAttackCount", 1, "m_i3CrystalsLoopBeforeAttackCount", 1,
                "m_i2CrystalsLoopBeforeAttackCount", 1, "m_i1CrystalsLoopBeforeAttackCount", 1, "m_fTimeChangePercOnPath", 0.5f);
        }

        /// <summary>
        /// The boss's graph (layer "Base", whose paths its code names): Boot, its activation (whose events parent the
        /// rocks and let the head fall), the Idle machine (its behaviour resets the "Idle" bool and tells the boss it
        /// entered), the eyes' damages, its death and the door opening.
        /// </summary>
        private static AnimatorGraph FinalBossGraph()
        {
            AnimatorGraph oGraph = Graph("Base", "Boot", "Activation:2", "Idle.FinalBoss_idle1:2", "DamageFirstEye", "DamageSecondEye:1.5", "Dead:2", "DoorOpen:2");
            FinalBoss_IdleResetBool oIdleReset = new FinalBoss_IdleResetBool();
            SceneKit.Set(oIdleReset, "m_asBoolToReset", new[] { "Idle" });
            oGraph.AddStateMachine("Idle", oIdleReset);
            foreach (string sTrigger in new[] { "DamageFirstEye", "DamageSecondEye", "Dead", "DoorOpen" })
            {
                oGraph.AddAnyStateTransition(sTrigger, false, AnimatorGraph.Trigger(sTrigger));
            }
            oGraph.AddTransition("Boot", "Activation", AnimatorGraph.Trigger("Activation"));
            foreach (string sFrom in new[] { "Boot", "Activation", "Idle.FinalBoss_idle1" })
            {
                oGraph.AddTransition(sFrom, "Idle", AnimatorGraph.If("Idle"));
            }
            oGraph.AddTransition("DamageFirstEye", "Idle", 1.0f);
            oGraph.AddTransition("DamageSecondEye", "Idle", 1.0f);
            oGraph.AddEvent("Activation", 1.0f, "ParentRocks");
            oGraph.AddEvent("DamageSecondEye", 0.5f, "HeadFalls");
            return oGraph;
        }
        #endregion

        #region Ending
        /// <summary>
        /// The end: when the boss dies, a cinematic walks the Tramp (2 s later, back from God mode) to x = 16 where it
        /// wins to its music and walks through the door with its sound (both without a place: 2D); two texts fade in
        /// with the outro voice (one for the secret ending), one fades out, the credits scroll and the game goes back
        /// to the menu.
        /// </summary>
        private static void Ending(FinalBoss oBoss)
        {
            Transform oTramp = Keeper.TrampTransform;
            CharGoToFinalWinCinematicAction oGoTo = Action<CharGoToFinalWinCinematicAction>(false, "m_fDelayTime", 2.0f, "m_oPointToReach", Point("FinalWinPoint", null, new Vector3(16.0f, 0.0f, 0.0f)));
            SceneKit.Set(LevelTramp.Get<CharStateFinalWin>(oTramp), "m_oFinalCustomCamera", Obj("FinalCustomCamera", null), "m_sSound", "music_final_win", "m_bIsMusic", true);
            ActivateAndPlayObjFXAnim oEndFX = Obj("FX_EndGame", null).AddComponent<ActivateAndPlayObjFXAnim>();
            SceneKit.Set(oEndFX, "m_bPlayFX", true, "m_aoFX", new[] { Fx("EndGameFX", oEndFX.transform) }, "m_oGeneralAnimClipToPlay", Host.Clip("EndGame", 1.0f, WrapMode.Once));
            SceneKit.Set(LevelTramp.Get<CharStateWalkThroughFinalDoor>(oTramp), "m_oCharGoToFinalWinCinematicAction", oGoTo, "m_oFinalBoss_Animation", oBoss.GetComponentInChildren<FinalBoss_Animation>(),
                "m_oFX_EndGame", oEndFX, "m_aoPathPoints", new[] { Point("DoorPath_0", null, new Vector3(16.0f, 0.0f, 0.0f)), Point("DoorPath_1", null, new Vector3(16.0f, 0.0f, 4.0f)) },
                "m_fMoveToTime", 2.0f, "m_sSound", "sfx_final_door");
            Transform oCanvas = Obj("EndCanvas", null, typeof(RectTransform), typeof(Canvas)).transform;
            GameObject oCredits = Obj("FinalCredits", oCanvas, typeof(RectTransform), typeof(GUI_Credits));
            SceneKit.Set(oCredits.GetComponent<GUI_Credits>(), "m_fTimePerPage", 0.2f);
            FinalBossEndCinematic oEnding = Obj("FinalBossEndCinematic", null).AddComponent<FinalBossEndCinematic>();
            SceneKit.Set(oEnding, "m_fBeforeFadingOutDelay", 1.0f, "m_fBeforeAlternativeFadingOutDelay", 1.0f, "m_fSkipDelay", 1.0f, "m_oFinalBoss", oBoss,
                "m_oFinalBossEndCinematic", Cinematic("FinalBossEndCinematic", oGoTo).GetComponent<Cinematic>(), "m_oCharStateWalkThroughFinalDoor", LevelTramp.Get<CharStateWalkThroughFinalDoor>(oTramp),
                "m_aoFinalFadeInText", new[] { LevelCinematics.FadeText("EndText1", oCanvas, 0.5f), LevelCinematics.FadeText("EndText2", oCanvas, 1.0f) },
                "m_aoFinalFadeOutText", new[] { FadeOut("EndTextOut", oCanvas) }, "m_aoAlternativeFinalFadeInText", new[] { LevelCinematics.FadeText("SecretEndText", oCanvas, 0.5f) },
                "m_aoAlternativeFinalFadeOutText", new[] { FadeOut("SecretEndTextOut", oCanvas) }, "m_oFinalCredits", oCredits, "m_oGUIFinalCredits", oCredits.GetComponent<GUI_Credits>());
            LevelScene.LinkLater(oEnding);
        }

        private static FadeTextTrigger FadeOut(string sName, Transform oCanvas)
        {
            FadeTextTrigger oFader = LevelCinematics.FadeText(sName, oCanvas, 0.5f);
            SceneKit.Set(oFader, "m_bFadeIn", false);
            return oFader;
        }

        /// <summary>
        /// A cinematic (a sequence of actions) as the level's Cinematic objects hold it.
        /// </summary>
        private static GameObject Cinematic(string sName, params BaseCinematicAction[] aoActions)
        {
            GameObject oObject = Obj(sName, null, typeof(CinematicSequence), typeof(Cinematic));
            Array.ForEach(aoActions, o => o.transform.SetParent(oObject.transform, false));
            SceneKit.Set(oObject.GetComponent<CinematicSequence>(), "m_aoCinematicActions", aoActions, "m_oGameManager", Keeper.GameManager);
            SceneKit.Set(oObject.GetComponent<Cinematic>(), "m_oKeeper", Keeper, "m_oCinematicSequence", oObject.GetComponent<CinematicSequence>());
            return oObject;
        }

        private static T Action<T>(bool bWithPrevious, params object[] aoFieldsAndValues) where T : BaseCinematicAction
        {
            T oAction = Obj(typeof(T).Name, null).AddComponent<T>();
            SceneKit.Set(oAction, "m_bStartWithPrevious", bWithPrevious);
            SceneKit.Set(oAction, aoFieldsAndValues);
            return LevelScene.LinkLater(oAction);
        }

        /// <summary>
        /// A trigger area on the ground (1 wide, 2 high) at x with a component.
        /// </summary>
        private static GameObject Area(string sName, float fX, Type oComponent)
        {
            BoxCollider oBox = Box(sName, null, 0, true, Vector3.zero, new Vector3(1.0f, 2.0f, 4.0f));
            oBox.transform.position = new Vector3(fX, 1.0f, 0.0f);
            oBox.gameObject.AddComponent(oComponent);
            return oBox.gameObject;
        }
        #endregion

        #region Helpers
        private static Keeper Keeper
        {
            get { return LevelScene.CurrentKeeper; }
        }

        /// <summary>
        /// An FSM enemy's parts on its object: the Animator with its graph, mesh, rotation center and path, and the links
        /// its components and states hold by field name (the other links are added to the returned dictionary).
        /// </summary>
        private static Dictionary<string, object> Enemy(GameObject oEnemy, AnimatorGraph oGraph, Transform[] aoPath)
        {
            oEnemy.GetComponent<Animator>().runtimeAnimatorController = oGraph;
            GameObject oMesh = Obj("Mesh", oEnemy.transform, typeof(SkinnedMeshRenderer));
            return Links("m_oAnimator", oEnemy.GetComponent<Animator>(), "m_oEnemyTransform", oEnemy.transform, "m_oTargetTransform", oEnemy.transform,
                "m_oTragetTransform", oEnemy.transform, "m_oRotationCenter", Obj("RotationCenter", oEnemy.transform), "m_aoPathPoints", aoPath,
                "m_oRotationComponent", oEnemy.GetComponent<CharRotation>(), "m_oCharRotation", oEnemy.GetComponent<CharRotation>(),
                "m_oCharMove", oEnemy.GetComponent<CharMoveOnAxe>(), "m_oCharGravity", oEnemy.GetComponent<CharGravity>(), "m_oCharCollision", oEnemy.GetComponent<CharCollision>(),
                "m_oCharMesh", oMesh, "m_oTargetRenderer", oMesh.GetComponent<SkinnedMeshRenderer>(), "m_oColorMultLerp", oEnemy.GetComponent<ColorMultLerp>(),
                "m_lmCollisionLayerMask", Mask(LevelScene.GroundLayer), "m_lmTriggeredWithLayer", Mask(PropLayer), "m_fPropCollisionVelocityMagnitudeThreshold", 2.0f,
                "m_fMinSpeed", 0.5f, "m_fMaxSpeed", 2.0f, "m_fAcceleration", 4.0f, "m_fDeceleration", 4.0f);
        }

        private static Transform[] Path(Transform oParent, Vector3 v3Center, float fHalfWidth)
        {
            return new[] { Point("PathPoint_0", oParent, v3Center + Vector3.left * fHalfWidth), Point("PathPoint_1", oParent, v3Center + Vector3.right * fHalfWidth) };
        }

        /// <summary>
        /// The FSM states on the enemy's object, listed in its controller under their state names, then the links of
        /// the whole enemy filled.
        /// </summary>
        private static void States(GameObject oEnemy, Dictionary<string, object> dicLinks, params Type[] aoTypes)
        {
            FSMController.FSMStateData[] aoStates = Array.ConvertAll(aoTypes, oType => new FSMController.FSMStateData
            {
                m_oState = (FSMBaseState)oEnemy.AddComponent(oType),
                m_sStateType = (string)oType.GetField("mk_sState", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)
            });
            SceneKit.Set(oEnemy.GetComponent<FSMController>(), "m_aoStates", aoStates);
            Fill(oEnemy.transform, dicLinks);
        }

        /// <summary>
        /// A graph of states "path[:FSM state][:length]" (an FSM state puts a MecanimState naming it on the state), on
        /// the layer "Base" when named first; the first state is the default one; with FSM states, "Die" and "Reset"
        /// lead from any state to Dead and Boot.
        /// </summary>
        private static AnimatorGraph Graph(params string[] asStates)
        {
            bool bLayer = asStates[0] == "Base";
            AnimatorGraph oGraph = bLayer ? new AnimatorGraph("Base") : new AnimatorGraph();
            bool bFSM = false;
            for (int i = bLayer ? 1 : 0; i < asStates.Length; ++i)
            {
                string[] asParts = asStates[i].Split(':');
                string sFSM = asParts.Length > 1 && !char.IsDigit(asParts[1][0]) ? asParts[1] : null;
                float fLength = float.Parse(char.IsDigit(asParts[asParts.Length - 1][0]) ? asParts[asParts.Length - 1] : "1", System.Globalization.CultureInfo.InvariantCulture);
                MecanimState oBehaviour = new MecanimState();
                SceneKit.Set(oBehaviour, "m_sFSMState", sFSM);
                oGraph.AddState(asParts[0], fLength, true, sFSM != null ? new StateMachineBehaviour[] { oBehaviour } : new StateMachineBehaviour[0]);
                bFSM |= sFSM != null;
            }
            if (bFSM)
            {
                oGraph.AddAnyStateTransition("Dead", false, AnimatorGraph.Trigger("Die"));
                oGraph.AddAnyStateTransition("Boot", false, AnimatorGraph.Trigger("Reset"));
            }
            return oGraph;
        }

        /// <summary>
        /// Links by field name, with the Keeper's and the Tramp's.
        /// </summary>
        private static Dictionary<string, object> Links(params object[] aoNamesAndValues)
        {
            Dictionary<string, object> dicLinks = new Dictionary<string, object>
            {
                { "m_oKeeper", Keeper }, { "m_oSFXManager", Keeper.SFXManager }, { "m_oTrampController", Keeper.TrampController }, { "m_tTramp", Keeper.TrampTransform },
                { "m_oTramp", Keeper.TrampTransform }
            };
            Add(dicLinks, aoNamesAndValues);
            return dicLinks;
        }

        private static void Add(Dictionary<string, object> dicLinks, params object[] aoNamesAndValues)
        {
            for (int i = 0; i < aoNamesAndValues.Length; i += 2)
            {
                dicLinks[(string)aoNamesAndValues[i]] = aoNamesAndValues[i + 1];
            }
        }

        /// <summary>
        /// Sets the serialized fields of the behaviours under a root that a link names (an object's component for a
        /// component's field; empty references only, values always), then has the level wire the rest to the shared
        /// instances (Keeper, managers, Tramp...).
        /// </summary>
        private static void Fill(Transform oRoot, Dictionary<string, object> dicLinks)
        {
            foreach (MonoBehaviour oComponent in oRoot.GetComponentsInChildren<MonoBehaviour>(true))
            {
                for (Type oType = oComponent.GetType(); oType != null && oType != typeof(MonoBehaviour); oType = oType.BaseType)
                {
                    foreach (FieldInfo oField in oType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        dicLinks.TryGetValue(oField.Name, out object oValue);
                        oValue = oValue is GameObject oObject && typeof(Component).IsAssignableFrom(oField.FieldType) ? oObject.GetComponent(oField.FieldType) : oValue;
                        if ((oField.IsPublic || oField.IsDefined(typeof(SerializeField), true)) && oField.FieldType.IsInstanceOfType(oValue)
                            && (oField.FieldType.IsValueType || oField.GetValue(oComponent) as UnityEngine.Object == null))
                        {
                            oField.SetValue(oComponent, oValue);
                        }
                    }
                }
                LevelScene.LinkLater(oComponent);
            }
        }

        /// <summary>
        /// An array of a [Serializable] class nested (private) in a game class, each item with the same values.
        /// </summary>
        private static Array Serialized(Type oOwner, string sClass, int iCount, params object[] aoFieldsAndValues)
        {
            Type oType = oOwner.GetNestedType(sClass, BindingFlags.NonPublic);
            Array aoItems = Array.CreateInstance(oType, iCount);
            for (int i = 0; i < iCount; ++i)
            {
                aoItems.SetValue(Activator.CreateInstance(oType), i);
                SceneKit.Set(aoItems.GetValue(i), aoFieldsAndValues);
            }
            return aoItems;
        }

        /// <summary>
        /// An object with components (its renderers with a material).
        /// </summary>
        private static GameObject Obj(string sName, Transform oParent, params Type[] aoComponents)
        {
            GameObject oObject = SceneKit.Obj(sName, oParent, aoComponents);
            Array.ForEach(oObject.GetComponents<Renderer>(), o => o.sharedMaterial = new Material(Shader.Find("Standard")));
            return oObject;
        }

        private static ParticleSystem Fx(string sName, Transform oParent)
        {
            return Obj(sName, oParent, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        }

        private static Transform Point(string sName, Transform oParent, Vector3 v3Position)
        {
            Transform oPoint = Obj(sName, oParent).transform;
            oPoint.position = v3Position;
            return oPoint;
        }

        private static BoxCollider Box(string sName, Transform oParent, int iLayer, bool bTrigger, Vector3 v3Center, Vector3 v3Size)
        {
            BoxCollider oBox = Obj(sName, oParent, typeof(BoxCollider)).GetComponent<BoxCollider>();
            oBox.gameObject.layer = iLayer;
            oBox.isTrigger = bTrigger;
            oBox.center = v3Center;
            oBox.size = v3Size;
            return oBox;
        }

        private static LayerMask Mask(params int[] aiLayers)
        {
            int iMask = 0;
            Array.ForEach(aiLayers, i => iMask |= 1 << i);
            return iMask;
        }
        #endregion
    }
}
