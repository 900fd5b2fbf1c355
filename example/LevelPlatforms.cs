// The platforms' scenes, each a level built by LevelScene.Level with platforms as a level file would hold them: a lift
// (a pulley the Tramp starts by stepping on) with a crate on it, and a flying platform; an appearing platform, and a
// falling platform lowering the Tramp onto a crumbling one; a swing turned by the earth's rotation; a platform the
// sun's ray sets moving; a column felled into a catapult.
using System;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The scenes of the platforms.
    /// </summary>
    public static class LevelPlatforms
    {
        #region Scenes
        public const string Ride = "Platforms_Ride";
        public const string Fall = "Platforms_Fall";
        public const string Swing = "Platforms_Swing";
        public const string SunLift = "Platforms_Sun";
        public const string ColumnFall = "Platforms_Column";

        /// <summary>
        /// Layer of the props (crates, rocks) that platforms carry.
        /// </summary>
        public const int PropLayer = 18;

        /// <summary>
        /// Registers the platforms' scenes (build indexes from 60).
        /// </summary>
        public static void Register()
        {
            // Each scene has its own build index, from 60 to 64.
            Host.RegisterScene(Ride, 60, BuildRide);
            Host.RegisterScene(Fall, 61, BuildFall);
            Host.RegisterScene(Swing, 62, BuildSwing);
            Host.RegisterScene(SunLift, 63, BuildSunLift);
            Host.RegisterScene(ColumnFall, 64, BuildColumn);
        }
        #endregion

        #region Ride
        /// <summary>
        /// Ground from x = -10 to 3 and the spawn point at 0, then a pit; a lift (x 3 to 7, its top just under the
        /// ground's) that rises 5 once the Tramp steps on it, with a crate on it at x = 6.5; a flying platform at
        /// (-6, 2) rising 1 while empty and sinking to 1 under a rock (the rock, held at (-6, 6), falls once the Tramp
        /// walks into the area at x = -3); the earth's rotation limited to 30 degrees.
        /// </summary>
        public static void BuildRide()
        {
            LevelScene.Level(() =>
            {
                LevelScene.Ground("Ground", new Vector3(-10.0f, 0.0f, 0.0f), new Vector3(3.0f, 0.0f, 0.0f));
                LevelScene.SpawnPoint("SpawnPoint", Vector3.zero, true, null);

                // Centre 5 and width 4 give x 3 to 7. Its top at -0.05 is 0.05 under the ground's,
                // so the Tramp's forward rays at its feet don't hit it when walking on.
                GameObject oLift = Block("Lift", new Vector3(5.0f, -0.05f, 0.0f), 4.0f, typeof(Rigidbody), typeof(MovingPlatform), typeof(PulleyPlatform));
                TriggerOn(oLift.transform, 2.0f);
                PulleyPlatform oPulley = Keep(oLift.GetComponent<PulleyPlatform>());
                // The path runs from the lift's start (5, -0.05) to (5, 4.95), 5 above it.
                Host.Set(oPulley, "m_aoPlatformPath", new[] { Point("LiftBottom", oLift.transform.position), Point("LiftTop", oLift.transform.position + Vector3.up * 5.0f) });
                Host.Set(oPulley, "m_fSpeed", 0.2f);
                Host.Set(oPulley, "m_bStartOnPlayerOn", true);
                // Only objects on the Tramp's layer start the lift.
                Host.Set(oPulley, "m_lmCharacterLayer", (LayerMask)(1 << LevelScene.TrampLayer));
                Keep(oLift.GetComponent<MovingPlatform>());
                // A unit box centred at 0.45 runs from -0.05 to 0.95, so its bottom rests on the
                // lift's top.
                Prop("Crate", new Vector3(6.5f, 0.45f, 0.0f), typeof(ParentingToPlatform));

                GameObject oFlying = Block("FlyingPlatform", new Vector3(-6.0f, 2.0f, 0.0f), 2.0f, typeof(MeshRenderer), typeof(FlyingPlatform));
                FlyingPlatform oFlyingPlatform = Keep(oFlying.GetComponent<FlyingPlatform>());
                // From the top at y 2 the platform moves between 1 and 3.
                Host.Set(oFlyingPlatform, "m_fUpLimitOffset", 1.0f);
                Host.Set(oFlyingPlatform, "m_fDownLimitOffset", -1.0f);
                // This mask must match PropLayer, which Prop gives the rock.
                Host.Set(oFlyingPlatform, "m_oRockLayer", (LayerMask)(1 << PropLayer));
                Host.Set(LevelScene.CurrentKeeper.GPManager.EarthRotatePower, "m_fMaxRotation", 30.0f);
                GameObject oRelease = SceneKit.Obj("RockTrigger", null, typeof(BoxCollider), typeof(ActivateRigidBodyTrigger));
                // The box at (-3, 1) that is 1 wide and 2 high covers x -3.5 to -2.5 and y 0 to 2,
                // the height of the Tramp standing on the ground.
                oRelease.transform.position = new Vector3(-3.0f, 1.0f, 0.0f);
                oRelease.GetComponent<BoxCollider>().isTrigger = true;
                oRelease.GetComponent<BoxCollider>().size = new Vector3(1.0f, 2.0f, 2.0f);
                Host.Set(Keep(oRelease.GetComponent<ActivateRigidBodyTrigger>()), "m_lmTrampLayer", (LayerMask)(1 << LevelScene.TrampLayer));
                // Prop gives the rock a non-kinematic body; it starts 4 above the flying
                // platform's top.
                Host.Set(oRelease.GetComponent<ActivateRigidBodyTrigger>(), "m_aoRigidbodies", new[] { Prop("Rock", new Vector3(-6.0f, 6.0f, 0.0f)).GetComponent<Rigidbody>() });
            });
        }
        #endregion

        #region Fall
        /// <summary>
        /// Ground from x = -4 to 3 and the spawn point at 0, with a pit on each side: on the left an appearing
        /// platform (x -7 to -4) that the big mouth at (-8, 4) shows once the sun's ray (LevelPowers.Celestial) lights it
        /// for a second (its column already fell into its trigger); on the right a falling platform (x 3 to 6) going down 2 a while
        /// after the Tramp is on it, and beside its low place a crumbling platform of two pieces (x 6 to 9, top at -2.1).
        /// Platform tops stand a little under the ground they are walked onto from (the Tramp's forward rays at its
        /// feet would hit a block level with it).
        /// </summary>
        public static void BuildFall()
        {
            LevelScene.Level(() =>
            {
                LevelScene.Ground("Ground", new Vector3(-4.0f, 0.0f, 0.0f), new Vector3(3.0f, 0.0f, 0.0f));
                LevelScene.SpawnPoint("SpawnPoint", Vector3.zero, true, null);

                // Centre -5.5 and width 3 give x -7 to -4, with the top 0.05 under the ground's.
                GameObject oAppearing = Block("AppearingPlatform", new Vector3(-5.5f, -0.05f, 0.0f), 3.0f, typeof(MeshRenderer), typeof(AppearingPlatform));
                // A new material, so this platform's renderer does not share it with any other
                // object.
                oAppearing.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
                AppearingPlatform oAppearingPlatform = Keep(oAppearing.GetComponent<AppearingPlatform>());
                Host.Set(oAppearingPlatform, "m_oCollider", oAppearing.GetComponent<BoxCollider>());
                Host.Set(oAppearingPlatform, "m_oRenderer", oAppearing.GetComponent<MeshRenderer>());
                Host.Set(oAppearingPlatform, "m_fDurationTime", 4.0f);
                Mouth(new Vector3(-8.0f, 4.0f, 0.0f), oAppearingPlatform);

                GameObject oFalling = Block("FallingPlatform", new Vector3(4.5f, -0.05f, 0.0f), 3.0f, typeof(Rigidbody), typeof(FallingPlatform));
                TriggerOn(oFalling.transform, 2.0f);
                FallingPlatform oFallingPlatform = Keep(oFalling.GetComponent<FallingPlatform>());
                // The top goes from -0.05 down to -2.05, which is 0.05 above the crumbling
                // platform's top at -2.1: the same small step as from the ground onto a platform.
                Host.Set(oFallingPlatform, "m_fDownLimitOffset", -2.0f);
                Host.Set(oFallingPlatform, "m_fDelayBeforeFall", 1.0f);
                Host.Set(oFallingPlatform, "m_fMoveDownSpeed", 4.0f);
                Host.Set(oFallingPlatform, "m_vShakeForce", new Vector3(0.1f, 0.05f, 0.0f));

                // The parent is not made by Block, so its body is set kinematic by hand. It has no
                // collider of its own; the Tramp stands on the pieces.
                GameObject oCrumbling = SceneKit.Obj("CrumblingPlatform", null, typeof(Rigidbody), typeof(CrumblingPlatform));
                oCrumbling.GetComponent<Rigidbody>().isKinematic = true;
                oCrumbling.transform.position = new Vector3(7.5f, -2.1f, 0.0f);
                // The trigger is centred at x 7.5, so width 2 covers 6.5 to 8.5.
                TriggerOn(oCrumbling.transform, 2.0f);
                Rigidbody[] aoPieces = new Rigidbody[2];
                for (int i = 0; i < aoPieces.Length; ++i)
                {
                    // The centres are 6.75 and 8.25, each 1.5 wide, so the pieces cover x 6 to 7.5
                    // and 7.5 to 9. Block makes their bodies kinematic until the crumbling
                    // platform enables them.
                    GameObject oPiece = Block("Piece" + i, new Vector3(6.75f + 1.5f * i, -2.1f, 0.0f), 1.5f, typeof(Rigidbody));
                    // With worldPositionStays true the pieces keep their world positions under the
                    // parent at (7.5, -2.1).
                    oPiece.transform.SetParent(oCrumbling.transform, true);
                    aoPieces[i] = oPiece.GetComponent<Rigidbody>();
                }
                CrumblingPlatform oCrumblingPlatform = Keep(oCrumbling.GetComponent<CrumblingPlatform>());
                Host.Set(oCrumblingPlatform, "m_aoRigidBodyToEnable", aoPieces);
                Host.Set(oCrumblingPlatform, "m_oFX_GP_DustBrokenPlatform", SceneKit.Obj("Dust", oCrumbling.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>());
                Host.Set(oCrumblingPlatform, "m_fDelayBeforeHide", 0.5f);
            });
        }

        /// <summary>
        /// A big mouth on the sun ray's layer showing a platform, with the celestial power's sun and ray, and the column
        /// piece that lies fallen in its trigger.
        /// </summary>
        private static void Mouth(Vector3 v3Position, AppearingPlatform oPlatform)
        {
            // Celestial builds the sky; only its sun is taken here, for the ray handed to the
            // puzzle below.
            Sun oSun = Host.Get<Sun>(LevelPowers.Celestial(new Vector3(-8.0f, 8.0f, 30.0f)), "m_oSun");
            GameObject oMouth = SceneKit.Obj("BigMouth", null, typeof(BoxCollider), typeof(Animator), typeof(BigMouthPuzzle));
            oMouth.layer = LevelPowers.SunRayLayer;
            oMouth.transform.position = v3Position;
            // Two states with any-state transitions: the trigger Animate goes to Charge and Reset
            // goes back to Human.
            oMouth.GetComponent<Animator>().runtimeAnimatorController = new AnimatorGraph().AddState("Human", 1.0f, true).AddState("Charge", 1.0f, false)
                .AddAnyStateTransition("Charge", false, AnimatorGraph.Trigger("Animate")).AddAnyStateTransition("Human", false, AnimatorGraph.Trigger("Reset"));
            GameObject oTrigger = SceneKit.Obj("ColumnTrigger", null, typeof(BoxCollider));
            // The column trigger sits 3 under the mouth, at (-8, 1).
            oTrigger.transform.position = v3Position + Vector3.down * 3.0f;
            oTrigger.GetComponent<BoxCollider>().isTrigger = true;
            GameObject oColumn = SceneKit.Obj("ColumnPiece", null, typeof(BoxCollider), typeof(Rigidbody));
            // The piece starts inside the trigger, and it is kinematic so it stays there.
            oColumn.transform.position = oTrigger.transform.position;
            oColumn.layer = PropLayer;
            oColumn.GetComponent<Rigidbody>().isKinematic = true;
            Transform oRay = SceneKit.Obj("MouthRay", oMouth.transform, typeof(MeshRenderer)).transform;
            oRay.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            BigMouthPuzzle oPuzzle = Keep(oMouth.GetComponent<BigMouthPuzzle>());
            Host.Set(oPuzzle, "m_aoPlatforms", new[] { oPlatform });
            Host.Set(oPuzzle, "m_afPlatformsDelay", new[] { 0.5f, 1.0f });
            Host.Set(oPuzzle, "m_aoColumnForTriggerDestruction", new[] { oColumn });
            // This mask must match the column piece's layer set above.
            Host.Set(oPuzzle, "m_lmColumnLayer", (LayerMask)(1 << PropLayer));
            Host.Set(oPuzzle, "m_oSunRay", Host.Get<SunRay>(oSun, "m_oSunRay"));
            Host.Set(oPuzzle, "m_oRayGraphic", oRay);
            Host.Set(oPuzzle, "m_oEndRayParticle", SceneKit.Obj("MouthRayEnd", oMouth.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>());
            Host.Set(oPuzzle, "m_oTriggerCollider", oTrigger.GetComponent<BoxCollider>());
        }
        #endregion

        #region Swing
        /// <summary>
        /// Ground from x = -10 to 10 and the spawn point at 0, the earth's rotation limited to 30 degrees; a swing
        /// hanging from (5, 8): its arm base turns about z, the platform (2 wide) hangs at the arm's joint 5 below,
        /// swinging up to 30 degrees.
        /// </summary>
        public static void BuildSwing()
        {
            LevelScene.Level(() =>
            {
                LevelScene.Ground("Ground", new Vector3(-10.0f, 0.0f, 0.0f), new Vector3(10.0f, 0.0f, 0.0f));
                LevelScene.SpawnPoint("SpawnPoint", Vector3.zero, true, null);
                Host.Set(LevelScene.CurrentKeeper.GPManager.EarthRotatePower, "m_fMaxRotation", 30.0f);

                Transform oArmBase = SceneKit.Obj("SwingArmBase", null).transform;
                oArmBase.position = new Vector3(5.0f, 8.0f, 0.0f);
                // The joint is 5 under the arm base, and as its child it turns with it.
                Transform oJoint = Point("SwingArmJoint", new Vector3(5.0f, 3.0f, 0.0f));
                oJoint.SetParent(oArmBase, true);
                // The platform's top is at the joint.
                GameObject oPlatform = Block("SwingPlatform", oJoint.position, 2.0f, typeof(MovingPlatform), typeof(SwingPlatform));
                SwingPlatform oSwing = Keep(oPlatform.GetComponent<SwingPlatform>());
                Keep(oPlatform.GetComponent<MovingPlatform>());
                Host.Set(oSwing, "m_oArmBase", oArmBase);
                Host.Set(oSwing, "m_oArmJoint", oJoint);
                Host.Set(oSwing, "m_oPlatform", oPlatform.transform);
                Host.Set(oSwing, "m_aoArmVisual", new[] { SceneKit.Obj("SwingArm", oArmBase).transform });
                Host.Set(oSwing, "m_fMaxAcceleration", 60.0f);
                Host.Set(oSwing, "m_fOscillationLimit", 30.0f);
                Host.Set(oSwing, "m_fOscillationFriction", 10.0f);
                Host.Set(oSwing, "m_fMinSpeed", 5.0f);
            });
        }
        #endregion

        #region Sun lift
        /// <summary>
        /// Ground from x = -10 to 10 and the spawn point at 0, the sky with the sun and the moon (LevelPowers.Celestial),
        /// and a platform at (6, 3) that the sun's ray sets going up and down to (6, 6) (a pulley played on command),
        /// held by a swaying holder; the moon showing stops it.
        /// </summary>
        public static void BuildSunLift()
        {
            LevelScene.Level(() =>
            {
                LevelScene.Ground("Ground", new Vector3(-10.0f, 0.0f, 0.0f), new Vector3(10.0f, 0.0f, 0.0f));
                LevelScene.SpawnPoint("SpawnPoint", Vector3.zero, true, null);
                LevelPowers.Celestial(new Vector3(-8.0f, 8.0f, 30.0f));

                GameObject oHolder = SceneKit.Obj("SunLiftHolder", null, typeof(Animation));
                // A 1 s looping clip, made the default clip; Animation plays its default clip on
                // start unless told not to.
                AnimationClip oSway = Host.Clip("SunLiftSway", 1.0f, WrapMode.Loop);
                oHolder.GetComponent<Animation>().AddClip(oSway, oSway.name);
                oHolder.GetComponent<Animation>().clip = oSway;
                GameObject oPlatform = Block("SunLift", new Vector3(6.0f, 3.0f, 0.0f), 2.0f, typeof(PulleyPlatform), typeof(SunMovingPlatform));
                // This replaces the ground layer that Block set, so the sun's ray can hit the
                // platform.
                oPlatform.layer = LevelPowers.SunRayLayer;
                // worldPositionStays keeps the platform at (6, 3) while it follows the holder's
                // sway.
                oPlatform.transform.SetParent(oHolder.transform, true);
                PulleyPlatform oPulley = Keep(oPlatform.GetComponent<PulleyPlatform>());
                // The path runs from (6, 3) up to (6, 6).
                Host.Set(oPulley, "m_aoPlatformPath", new[] { Point("SunLiftBottom", oPlatform.transform.position), Point("SunLiftTop", new Vector3(6.0f, 6.0f, 0.0f)) });
                Host.Set(oPulley, "m_fSpeed", 0.5f);
                Host.Set(oPulley, "m_bPlayOnCommand", true);
                Keep(oPlatform.GetComponent<SunMovingPlatform>());
            });
        }
        #endregion

        #region Column
        /// <summary>
        /// Ground from x = -10 to 3 and the spawn point at 0, then a pit; at x = 1.5 the trigger that fells a column
        /// (6 high) standing at x = 8 on a cracking support (its crack plays 0.5 s, then the support goes); below, at (8, -6), a
        /// catapult the column falls into (onto its base, top at -6.5), that throws it at a rock enemy at (14, -6).
        /// </summary>
        public static void BuildColumn()
        {
            LevelScene.Level(() =>
            {
                LevelScene.Ground("Ground", new Vector3(-10.0f, 0.0f, 0.0f), new Vector3(3.0f, 0.0f, 0.0f));
                LevelScene.SpawnPoint("SpawnPoint", Vector3.zero, true, null);

                GameObject oColumn = SceneKit.Obj("Column", null, typeof(BoxCollider), typeof(Rigidbody), typeof(Column));
                // Centre y 3 and height 6 make the column run from y 0 to 6, standing on the
                // support's top. It is on the ground layer like the platforms.
                oColumn.layer = LevelScene.GroundLayer;
                oColumn.transform.position = new Vector3(8.0f, 3.0f, 0.0f);
                oColumn.GetComponent<BoxCollider>().size = new Vector3(1.0f, 6.0f, 1.0f);
                Keep(oColumn.GetComponent<Column>());
                // The support's top is at 0 and it spans x 7 to 9.
                GameObject oSupport = Block("ColumnSupport", new Vector3(8.0f, 0.0f, 0.0f), 2.0f, typeof(Animation));
                // The clip lasts 0.5 s, the same as m_fDisableDelay below; the crack plays out
                // before the support goes.
                AnimationClip oCrack = Host.Clip("SupportCrack", 0.5f, WrapMode.Once);
                oSupport.GetComponent<Animation>().AddClip(oCrack, oCrack.name);
                oSupport.GetComponent<Animation>().clip = oCrack;

                GameObject oTrigger = SceneKit.Obj("ColumnFallTrigger", null, typeof(BoxCollider), typeof(ColumnFallTrigger));
                // The box covers x 1 to 2 and y 0 to 2, just before the pit at x 3.
                oTrigger.transform.position = new Vector3(1.5f, 1.0f, 0.0f);
                oTrigger.GetComponent<BoxCollider>().isTrigger = true;
                oTrigger.GetComponent<BoxCollider>().size = new Vector3(1.0f, 2.0f, 2.0f);
                ColumnFallTrigger oFall = Keep(oTrigger.GetComponent<ColumnFallTrigger>());
                Host.Set(oFall, "m_lmTrampLayer", (LayerMask)(1 << LevelScene.TrampLayer));
                Host.Set(oFall, "m_aoFallingTrigger", new[] { oTrigger.GetComponent<BoxCollider>() });
                Host.Set(oFall, "m_oColumn", oColumn);
                Host.Set(oFall, "m_aoObjectsToDeactivate", new[] { oSupport });
                Host.Set(oFall, "m_aoAnimationToTrigger", new[] { oSupport.GetComponent<Animation>() });
                Host.Set(oFall, "m_aoParticlesToPlay", new[] { SceneKit.Obj("ColumnDust", oColumn.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>() });
                Host.Set(oFall, "m_oTrampController", LevelScene.CurrentKeeper.TrampController);
                Host.Set(oFall, "m_fDisableDelay", 0.5f);
                Host.Set(oFall, "m_sSoundToPlay", "sfx_column_crack");

                GameObject oCatapult = SceneKit.Obj("Catapult", null, typeof(BoxCollider), typeof(Animator), typeof(Catapult));
                // The 2x1x2 box covers y -6.5 to -5.5, so it sits on the base whose top is at
                // -6.5.
                oCatapult.transform.position = new Vector3(8.0f, -6.0f, 0.0f);
                oCatapult.GetComponent<BoxCollider>().isTrigger = true;
                oCatapult.GetComponent<BoxCollider>().size = new Vector3(2.0f, 1.0f, 2.0f);
                oCatapult.GetComponent<Animator>().runtimeAnimatorController = new AnimatorGraph()
                    .AddState("Idle", 1.0f, true)
                    .AddState("Launch", 1.0f, false)
                    .AddAnyStateTransition("Launch", false, AnimatorGraph.Trigger("Launch"))
                    .AddAnyStateTransition("Idle", false, AnimatorGraph.Trigger("Reset"));
                Block("CatapultBase", new Vector3(8.0f, -6.5f, 0.0f), 2.0f);
                Catapult oThrow = Keep(oCatapult.GetComponent<Catapult>());
                // The column's own box is the prop the catapult throws.
                Host.Set(oThrow, "m_oPropCollider", oColumn.GetComponent<BoxCollider>());
                Host.Set(oThrow, "m_oAnimator", oCatapult.GetComponent<Animator>());
                // The rock enemy stands 6 to the right of the catapult, on the same height.
                Host.Set(oThrow, "m_oFSMRockController", LevelEnemies.Rock(new Vector3(14.0f, -6.0f, 0.0f)));
            });
        }
        #endregion

        #region Pieces
        /// <summary>
        /// A platform block on the ground layer: its top at v3Top, 0.5 thick, 4 deep; a Rigidbody among the
        /// components is kinematic (the platform moves by its script).
        /// </summary>
        private static GameObject Block(string sName, Vector3 v3Top, float fWidth, params Type[] aoComponents)
        {
            GameObject oObject = SceneKit.Obj(sName, null, aoComponents);
            oObject.AddComponent<BoxCollider>().size = new Vector3(fWidth, 0.5f, 4.0f);
            // With a 0.5 high box centred 0.25 down, the box's top sits at the transform's y, so
            // v3Top is the walking surface; a top at 0 gives a box from y -0.5 to 0. aoComponents
            // must not hold a BoxCollider, since GetComponent here returns the first one.
            oObject.GetComponent<BoxCollider>().center = new Vector3(0.0f, -0.25f, 0.0f);
            oObject.layer = LevelScene.GroundLayer;
            oObject.transform.position = v3Top;
            if (oObject.GetComponent<Rigidbody>() != null)
            {
                // Platforms move by their scripts, not by physics.
                oObject.GetComponent<Rigidbody>().isKinematic = true;
            }
            return oObject;
        }

        /// <summary>
        /// The trigger over a platform that tells when the Tramp is on it (off the ground layer, so that the Tramp's
        /// feet don't stand on it); the platform's kinematic body hands its messages on to the platform.
        /// </summary>
        private static void TriggerOn(Transform oPlatform, float fWidth)
        {
            // The trigger is made directly rather than by Block, so it never gets the ground layer
            // and the Tramp's feet don't stand on it.
            GameObject oTrigger = SceneKit.Obj(oPlatform.name + "Trigger", oPlatform, typeof(BoxCollider));
            BoxCollider oBox = oTrigger.GetComponent<BoxCollider>();
            oBox.isTrigger = true;
            // A centre at 0.5 with height 1 makes the box run from the platform's top to 1 above
            // it. Its width is only fWidth, so a wider platform is covered in its middle only: 2
            // on the 4 wide lift gives x 4 to 6.
            oBox.center = new Vector3(0.0f, 0.5f, 0.0f);
            oBox.size = new Vector3(fWidth, 1.0f, 2.0f);
        }

        /// <summary>
        /// A prop: a 1x1x1 box with a body moved by physics, on the props' layer.
        /// </summary>
        private static GameObject Prop(string sName, Vector3 v3Position, params Type[] aoComponents)
        {
            GameObject oObject = SceneKit.Obj(sName, null, aoComponents);
            // A BoxCollider added with no size is 1x1x1, and the body is left non-kinematic.
            oObject.AddComponent<BoxCollider>();
            oObject.AddComponent<Rigidbody>();
            oObject.layer = PropLayer;
            oObject.transform.position = v3Position;
            // Any BaseComponent passed in aoComponents also gets the Keeper here.
            foreach (BaseComponent oComponent in oObject.GetComponents<BaseComponent>())
            {
                Keep(oComponent);
            }
            return oObject;
        }

        /// <summary>
        /// An empty marker at a world position, with no parent.
        /// </summary>
        private static Transform Point(string sName, Vector3 v3Position)
        {
            Transform oPoint = SceneKit.Obj(sName, null).transform;
            oPoint.position = v3Position;
            return oPoint;
        }

        /// <summary>
        /// Gives a level element the scene's Keeper.
        /// </summary>
        private static T Keep<T>(T oComponent) where T : BaseComponent
        {
            Host.Set(oComponent, "m_oKeeper", LevelScene.CurrentKeeper);
            return oComponent;
        }
        #endregion
    }
}
