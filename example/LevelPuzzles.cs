// The puzzles' scenes, each a level built by LevelScene.Level with one puzzle as a level file would hold it: the
// glyphs, the big mouth with its teeth gem and platforms, the meridian sun clock, the justice scale, the pipes of the
// puzzle core (in Level_05, where the ascension ends), the pyramid top, and the glyphs again in a puzzle-reset area.
// The sun's ray (the celestial power's Sun and SunRay, the ray going down from the sun the player drags in God mode) is
// what lights the sun-reactive elements.
using System;
using LantaRa;
using PRIRALIX;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The scenes of the puzzles.
    /// </summary>
    public static class LevelPuzzles
    {
        #region Scenes
        public const string Glyphs = "Puzzles_Glyphs";
        public const string BigMouth = "Puzzles_BigMouth";
        public const string Meridian = "Puzzles_Meridian";
        public const string Justice = "Puzzles_Justice";
        public const string PuzzleCore = "Level_05";
        public const string PiramidTop = "Puzzles_PiramidTop";
        public const string PuzzleReset = "Puzzles_Reset";

        /// <summary>
        /// Layer of the elements the sun's ray hits and of the pipe puzzle's valve.
        /// </summary>
        public const int PuzzleLayer = LevelPowers.SunRayLayer;

        /// <summary>
        /// Layer of the big mouth's column pieces.
        /// </summary>
        public const int ColumnLayer = 21;

        /// <summary>
        /// Registers the puzzles' scenes (build indexes from 50).
        /// </summary>
        public static void Register()
        {
            Host.RegisterScene(Glyphs, 50, () => LevelScene.Level(() => GlyphsContent()));
            Host.RegisterScene(BigMouth, 51, () => LevelScene.Level(BigMouthContent));
            Host.RegisterScene(Meridian, 52, () => LevelScene.Level(MeridianContent));
            Host.RegisterScene(Justice, 53, () => LevelScene.Level(JusticeContent));
            Host.RegisterScene(PuzzleCore, 54, () => LevelScene.Level(PuzzleCoreContent));
            Host.RegisterScene(PiramidTop, 55, () => LevelScene.Level(PiramidTopContent));
            Host.RegisterScene(PuzzleReset, 56, () => LevelScene.Level(PuzzleResetContent));
        }
        #endregion

        #region Glyphs
        /// <summary>
        /// The glyph door: two glyphs, crystal A (x = -3) switching the first, crystal B (x = 3) switching both, the
        /// gate they open (x = 8) and its cinematic.
        /// </summary>
        private static GlyphsPuzzle GlyphsContent()
        {
            SunRay oRay = Floor(out Sun oSun);
            GlyphsPuzzle oPuzzle = SceneKit.Obj("GlyphsPuzzle", null, typeof(GlyphsPuzzle)).GetComponent<GlyphsPuzzle>();
            Glyph[] aoGlyphs = new Glyph[2];
            for (int i = 0; i < aoGlyphs.Length; ++i)
            {
                aoGlyphs[i] = Rendered("Glyph" + i, oPuzzle.transform, typeof(Glyph)).GetComponent<Glyph>();
                Set(aoGlyphs[i], "m_oActiveTexture", new Texture2D(1, 1), "m_oNonActiveTexture", new Texture2D(1, 1));
            }
            GlyphsCristal[] aoCristals = new GlyphsCristal[2];
            for (int i = 0; i < aoCristals.Length; ++i)
            {
                aoCristals[i] = SunTarget(i == 0 ? "CristalA" : "CristalB", new Vector3(i == 0 ? -3.0f : 3.0f, 3.0f, 0.0f), typeof(Animator), typeof(GlyphsCristal))
                    .GetComponent<GlyphsCristal>();
                Set(aoCristals[i], "m_oSunRay", oRay, "m_aoGlyphsToSwitch", i == 0 ? new[] { aoGlyphs[0] } : aoGlyphs,
                    "m_oAnimator", Animated(aoCristals[i].gameObject, FadeGraph()));
            }
            GameObject oGate = SceneKit.Obj("GlyphGate", null, typeof(Animation), typeof(Gate));
            oGate.transform.position = new Vector3(8.0f, 0.0f, 0.0f);
            Set(oGate.GetComponent<Gate>(), "m_oMoveGate", Host.Clip("GlyphGate_Open", 1.0f, WrapMode.Once), "m_sDoorOpenSound", "sfx_objects_door_open");
            Set(oPuzzle, "m_aoGlyphs", aoGlyphs, "m_oGate", oGate.GetComponent<Gate>(), "m_oSun", oSun, "m_oSunRay", oRay,
                "m_oCinematic", SimpleCinematic("GlyphsCinematic"), "m_aoGlyphsCristalToDisabilitate", aoCristals);
            return oPuzzle;
        }
        #endregion

        #region Big mouth
        /// <summary>
        /// The big mouth at x = 4 (its teeth gem on it): two column pieces (6 and 12 high) above its trigger (x = -1.5),
        /// let fall when the Tramp walks into the area at x = 2, the back wall they break, three platforms it shows in
        /// turn once lit by the sun.
        /// </summary>
        private static void BigMouthContent()
        {
            SunRay oRay = Floor(out Sun oSun);
            GameObject oMouth = SunTarget("BigMouth", new Vector3(4.0f, 3.0f, 0.0f), typeof(Animator), typeof(BigMouthPuzzle), typeof(FX_TeethGem));
            Animated(oMouth, TriggerGraph("Charge"));
            AppearingPlatform[] aoPlatforms = new AppearingPlatform[3];
            for (int i = 0; i < aoPlatforms.Length; ++i)
            {
                GameObject oPlatform = Box("Platform" + i, new Vector3(8.0f + 3.0f * i, 2.0f + i, 0.0f), new Vector3(2.0f, 0.5f, 4.0f), false);
                oPlatform.layer = LevelScene.GroundLayer;
                Rendered(oPlatform);
                aoPlatforms[i] = oPlatform.AddComponent<AppearingPlatform>();
                Set(aoPlatforms[i], "m_oCollider", oPlatform.GetComponent<BoxCollider>(), "m_oRenderer", oPlatform.GetComponent<MeshRenderer>());
            }
            GameObject[] aoColumns = new GameObject[2];
            for (int i = 0; i < aoColumns.Length; ++i)
            {
                aoColumns[i] = Box("ColumnPiece" + i, new Vector3(-2.0f + i, 6.0f + 6.0f * i, 0.0f), Vector3.one, false, typeof(Rigidbody));
                aoColumns[i].layer = ColumnLayer;
            }
            ActivateRigidBodyTrigger oRelease = LevelScene.Keep(Box("ColumnRelease", new Vector3(2.0f, 1.0f, 0.0f), new Vector3(1.0f, 2.0f, 2.0f), true, typeof(ActivateRigidBodyTrigger))
                .GetComponent<ActivateRigidBodyTrigger>());
            Set(oRelease, "m_lmTrampLayer", (LayerMask)(1 << LevelScene.TrampLayer), "m_aoRigidbodies", Array.ConvertAll(aoColumns, o => o.GetComponent<Rigidbody>()));
            GameObject oWall = Box("BackWall", new Vector3(4.0f, 3.0f, 3.0f), Vector3.one, false, typeof(Rigidbody));
            oWall.GetComponent<Rigidbody>().isKinematic = true;
            Set(oMouth.GetComponent<BigMouthPuzzle>(), "m_aoPlatforms", aoPlatforms, "m_afPlatformsDelay", new[] { 0.5f, 1.0f, 1.0f },
                "m_aoColumnForTriggerDestruction", aoColumns, "m_aoBackgroundObjectToDestroy", new[] { oWall.GetComponent<Rigidbody>() },
                "m_avInitialForceToApply", new[] { new Vector3(0.0f, 0.0f, 500.0f) }, "m_avInitialTorqueToApply", new[] { new Vector3(10.0f, 0.0f, 0.0f) },
                "m_lmColumnLayer", (LayerMask)(1 << ColumnLayer), "m_oSunRay", oRay, "m_oRayGraphic", Rendered("MouthRay", oMouth.transform).transform,
                "m_oEndRayParticle", SceneKit.Obj("MouthRayEnd", oMouth.transform, typeof(ParticleSystem)),
                "m_oTriggerCollider", Box("ColumnTrigger", new Vector3(-1.5f, 1.0f, 0.0f), new Vector3(3.0f, 2.0f, 2.0f), true));
            Set(oMouth.GetComponent<FX_TeethGem>(), "m_oAnimator", Animated(SceneKit.Obj("TeethGemFX", oMouth.transform, typeof(Animator)), FadeGraph()),
                "m_oSunRay", oRay, "m_oBigMouthPuzzle", oMouth.GetComponent<BigMouthPuzzle>());
        }
        #endregion

        #region Meridian
        /// <summary>
        /// The meridian sun clock at x = 6 (its area from 4 to 8): the rune under it wants the sun, the rune at x = 9
        /// wants the shadow cast when the sun stands right above the meridian (180 degrees).
        /// </summary>
        private static void MeridianContent()
        {
            SunRay oRay = Floor(out Sun oSun);
            GameObject oArea = Box("Meridian", new Vector3(6.0f, 1.0f, 0.0f), new Vector3(4.0f, 4.0f, 4.0f), true, typeof(Meridian));
            Meridian.RuneInfo[] aoRunes = new Meridian.RuneInfo[2];
            for (int i = 0; i < aoRunes.Length; ++i)
            {
                MeridianRune oRune = SunTarget("Rune" + i, new Vector3(6.0f + 3.0f * i, 3.0f, 0.0f), typeof(MeridianRune)).GetComponent<MeridianRune>();
                Set(oRune, "m_oSunRay", oRay);
                SceneKit.Wire(oRune, 0);
                aoRunes[i] = new Meridian.RuneInfo
                {
                    m_oRune = oRune,
                    m_fRuneSelectionDegree = i == 0 ? 90.0f : 180.0f,
                    m_eRuneRightStatus = i == 0 ? MeridianRune.RuneStatus.SUN : MeridianRune.RuneStatus.SHADOW
                };
            }
            GameObject oStone = SceneKit.Obj("MeridianStone", oArea.transform);
            oStone.transform.position = new Vector3(6.0f, 0.0f, 0.0f);
            Set(oArea.GetComponent<Meridian>(), "m_aoRunes", aoRunes, "m_fRayTollerance", 5.0f, "m_oLight", SceneKit.Obj("MeridianLight", oArea.transform),
                "m_oSun", oSun.transform, "m_oMeridian", oStone, "m_oSunRay", oRay);
        }
        #endregion

        #region Puzzle core (Level_05)
        /// <summary>
        /// Level_05 (with the AudioManager the boot scene keeps, for the story's voice) and its pipes: the puzzle core
        /// (x = -4) lit by the sun sends its flow through the first pipe to the valve (x = 4, pointing up); turned to
        /// the right, the valve sends it through the second pipe (its speed changer at x = 8) into the four last
        /// pipes, each lighting its target. The tree's story follows, then the ascension to the final boss area
        /// (SpawnPoint_10 at x = -15).
        /// </summary>
        private static void PuzzleCoreContent()
        {
            SunRay oRay = Floor(out Sun oSun);
            ToolScenes.AudioManager(null);
            LevelScene.SpawnPoint("SpawnPoint_10", new Vector3(-15.0f, 0.0f, 0.0f), false, null);
            PuzzleCore oCore = SunTarget("PuzzleCore", new Vector3(-4.0f, 3.0f, 0.0f), typeof(Animator), typeof(PuzzleCore)).GetComponent<PuzzleCore>();
            PathElement oFirst = Path("Pipe0", oCore);
            PathElement oSecond = Path("Pipe1", oCore);
            PathElement[] aoLast = new PathElement[4];
            for (int i = 0; i < aoLast.Length; ++i)
            {
                aoLast[i] = Path("LastPipe" + i, oCore);
                GameObject oTarget = SceneKit.Obj("Target" + i, null, typeof(Animator), typeof(FinalPuzzleTarget));
                Set(oTarget.GetComponent<FinalPuzzleTarget>(), "m_oAnimator", Animated(oTarget, FadeGraph()), "m_oPuzzleCore", oCore,
                    "m_psTreePuzzleConfirmation", SceneKit.Obj("Confirmation", oTarget.transform, typeof(ParticleSystem)));
                Set(aoLast[i], "m_bFinalPathForward", true, "m_oFinalTarget", oTarget.GetComponent<FinalPuzzleTarget>());
            }
            WayPoint oValve = SunTarget("Valve", new Vector3(4.0f, 5.0f, 0.0f), typeof(WayPoint)).GetComponent<WayPoint>();
            Set(oValve, "m_aoPossiblePaths_UP", new[] { oFirst }, "m_abPathsForward_UP", new[] { true }, "m_aoPossiblePaths_RIGHT", new[] { oFirst, oSecond },
                "m_abPathsForward_RIGHT", new[] { true, true }, "m_aeValidEntryDirection", new[] { WayPoint.eWayPointDirection.RIGHT },
                "m_oCharStateAscension", LevelTramp.Get<CharStateAscension>(LevelScene.CurrentKeeper.TrampTransform));
            Set(oFirst, "m_oNextWayPoint", oValve);
            Set(oSecond, "m_oPreviousWayPoint", oValve, "m_aoNextPathElement", aoLast, "m_abNextPathForward", new[] { true, true, true, true });
            GameObject oChanger = SunTarget("SpeedChanger", new Vector3(8.0f, 3.0f, 0.0f), typeof(Animator), typeof(WayPointSpeedChanger));
            Set(oChanger.GetComponent<WayPointSpeedChanger>(), "m_oSunRay", oRay, "m_oPathElement", oSecond, "m_oPuzzleCore", oCore, "m_fSpeedFactor", 2.0f,
                "m_oAnimator", Animated(oChanger, FadeGraph(new BootPuzzleCoreMachineState())));
            Set(oCore, "m_iWayPointLayer", (LayerMask)(1 << PuzzleLayer), "m_oSunRay", oRay, "m_oStoryEvent", Story("TreeOfLifeStory"),
                "m_oAnimator", Animated(oCore.gameObject, FadeGraph(new BootPuzzleCoreMachineState())), "m_aoWaypoints", new[] { oValve },
                "m_aoInitialPaths", new[] { oFirst }, "m_abInitialPathsForward", new[] { true }, "m_aoWaypointsSpeedChanger", new[] { oChanger.GetComponent<WayPointSpeedChanger>() },
                "m_fActivationTime", 10.0f, "m_bAscensionToFinalBossArea", true);
        }

        /// <summary>
        /// A pipe that fills at a steady speed (its material's cut value).
        /// </summary>
        private static PathElement Path(string sName, PuzzleCore oCore)
        {
            PathElement oPath = Rendered(sName, null, typeof(PathElement)).GetComponent<PathElement>();
            Set(oPath, "m_oAnimationCurve", new AnimationCurve(new Keyframe(0.0f, 1.0f), new Keyframe(1.0f, 1.0f)), "m_oPuzzleCore", oCore);
            return oPath;
        }

        /// <summary>
        /// A story told with one text fading in and out (no trigger of its own).
        /// </summary>
        private static StoryEvent Story(string sName)
        {
            StoryEvent oStory = SceneKit.Obj(sName, null, typeof(StoryEvent)).GetComponent<StoryEvent>();
            Set(oStory, "m_eName", StoryChapterName.NONE, "m_fTapToSkipTime", 1.0f);
            foreach (string sFader in new[] { "m_aoTextsFaderIn", "m_aoTextsFaderOut" })
            {
                FadeTextTrigger oFader = SceneKit.Obj(sFader.Substring(5), oStory.transform, typeof(Text), typeof(FadeTextTrigger)).GetComponent<FadeTextTrigger>();
                Set(oFader, "m_aoTextToFade", new[] { oFader.GetComponent<Text>() }, "m_bFadeIn", sFader.EndsWith("In"));
                Set(oStory, sFader, new[] { oFader });
            }
            return oStory;
        }
        #endregion

        #region Justice
        /// <summary>
        /// The justice scale at x = 6: its beam (tilted 20 degrees, turning about its place, its swing damped) with a plate on each side
        /// (x = 3 and 9), one stone on the left plate and one held above the right plate, let fall when the Tramp walks
        /// into the area at x = -2, and the gate the scale opens with its cinematic.
        /// </summary>
        private static void JusticeContent()
        {
            Floor();
            GameObject oBeam = SceneKit.Obj("Balance", null, typeof(Rigidbody), typeof(BalanceElement), typeof(Justice), typeof(Level01_Balance));
            oBeam.transform.position = new Vector3(6.0f, 4.0f, 0.0f);
            oBeam.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 20.0f);
            Set(oBeam.GetComponent<BalanceElement>(), "m_oBlanaceRenderer", Rendered("BalanceMesh", oBeam.transform), "m_fMaxAngle", 30.0f);
            Set(oBeam.GetComponent<Level01_Balance>(), "m_oRigidbody", oBeam.GetComponent<Rigidbody>());
            oBeam.GetComponent<Rigidbody>().useGravity = false;
            oBeam.GetComponent<Rigidbody>().angularDrag = 1.0f;
            Collider[] aoStones = new Collider[2];
            for (int i = 0; i < aoStones.Length; ++i)
            {
                aoStones[i] = Box("Stone" + i, new Vector3(i == 0 ? 3.0f : 9.0f, i == 0 ? 3.6f : 7.0f, 0.0f), Vector3.one, false, typeof(Rigidbody)).GetComponent<BoxCollider>();
                aoStones[i].GetComponent<Rigidbody>().mass = 2.0f;
            }
            ActivateRigidBodyTrigger oRelease = LevelScene.Keep(Box("StoneTrigger", new Vector3(-2.0f, 1.0f, 0.0f), new Vector3(1.0f, 2.0f, 2.0f), true, typeof(ActivateRigidBodyTrigger))
                .GetComponent<ActivateRigidBodyTrigger>());
            Set(oRelease, "m_lmTrampLayer", (LayerMask)(1 << LevelScene.TrampLayer), "m_aoRigidbodies", new[] { aoStones[1].GetComponent<Rigidbody>() });
            foreach (bool bLeft in new[] { true, false })
            {
                GameObject oPlate = Box(bLeft ? "LeftPlate" : "RightPlate", new Vector3(bLeft ? 3.0f : 9.0f, 3.0f, 0.0f), new Vector3(2.0f, 0.2f, 2.0f), false,
                    typeof(Rigidbody), typeof(BalancePlate));
                oPlate.GetComponent<Rigidbody>().isKinematic = true;
                Set(oPlate.GetComponent<BalancePlate>(), "m_oBalanceElement", oBeam.GetComponent<BalanceElement>(), "m_aoStoneColliders", aoStones, "m_bIsLeft", bLeft);
            }
            Animation oGate = SceneKit.Obj("JusticeGate", null, typeof(Animation)).GetComponent<Animation>();
            oGate.clip = Host.Clip("JusticeGate_Open", 1.0f, WrapMode.Once);
            oGate.AddClip(oGate.clip, oGate.clip.name);
            Set(oBeam.GetComponent<Justice>(), "m_oGate", oGate, "m_fToleranceAngle", 2.0f, "m_oCinematic", SimpleCinematic("JusticeCinematic"));
        }
        #endregion

        #region Pyramid top
        /// <summary>
        /// The pyramid top at x = 4 and the cinematic it starts.
        /// </summary>
        private static void PiramidTopContent()
        {
            Floor(out Sun oSun);
            GameObject oTop = SunTarget("PiramidTop", new Vector3(4.0f, 3.0f, 0.0f), typeof(Animator), typeof(PiramidTop));
            Animated(oTop, TriggerGraph("Lighting"));
            Set(oTop.GetComponent<PiramidTop>(), "m_oCinematic", SimpleCinematic("PiramidCinematic"), "m_oSoundPosition", oTop.transform);
        }
        #endregion

        #region Puzzle reset
        /// <summary>
        /// The glyph door with a puzzle-reset area from x = 2 to 14 whose reset puts the Tramp back at x = 4; the God
        /// GUI holds the reset button.
        /// </summary>
        private static void PuzzleResetContent()
        {
            GlyphsPuzzle oPuzzle = GlyphsContent();
            GameObject oArea = Box("PuzzleResetArea", new Vector3(8.0f, 1.0f, 0.0f), new Vector3(12.0f, 4.0f, 4.0f), true, typeof(PuzzleReset));
            Transform oTrampPosition = SceneKit.Obj("TrampPuzzlePosition", oArea.transform).transform;
            oTrampPosition.position = new Vector3(4.0f, 0.0f, 0.0f);
            Set(oArea.GetComponent<PuzzleReset>(), "m_aoGameElementToReset", new BaseComponent[] { oPuzzle }, "m_oTrampPuzzlePosition", oTrampPosition);

            GUI_IngameMenu oMenu = UnityEngine.Object.FindObjectOfType<GUI_IngameMenu>();
            Host.Set(oMenu, "m_oPuzzleManager", SceneKit.Obj("PuzzleResetManager", null, typeof(PuzzleResetManager)));
            Transform oGodGUI = Host.Get<GUI_Animator>(oMenu, "m_oGodGUI").transform;
            GameObject oButton = SceneKit.Obj("PuzzleResetButton", oGodGUI, typeof(RectTransform), typeof(Image), typeof(Button));
            oButton.transform.localPosition = new Vector3(-580.0f, 300.0f, 0.0f);
            ((RectTransform)oButton.transform).sizeDelta = new Vector2(80.0f, 80.0f);
            oButton.GetComponent<Button>().onClick.AddListener(oMenu.PuzzleResetPressed);
        }
        #endregion

        #region Pieces
        /// <summary>
        /// Ground from x = -20 to 20 and the spawn point at 0.
        /// </summary>
        private static void Floor()
        {
            LevelScene.Ground("Ground", new Vector3(-20.0f, 0.0f, 0.0f), new Vector3(20.0f, 0.0f, 0.0f));
            LevelScene.SpawnPoint("SpawnPoint", Vector3.zero, true, null);
        }

        /// <summary>
        /// The floor and the sky with the sun and the moon (LevelPowers.Celestial): the player drags the sun in God
        /// mode and shines its ray down on the puzzle layer; returns the sun's ray.
        /// </summary>
        private static SunRay Floor(out Sun oSun)
        {
            Floor();
            oSun = Host.Get<Sun>(LevelPowers.Celestial(new Vector3(-8.0f, 8.0f, 30.0f)), "m_oSun");
            return Host.Get<SunRay>(oSun, "m_oSunRay");
        }

        /// <summary>
        /// Sets serialized fields (pairs of name and value) and has LevelScene.Finish link the rest, as a scene does.
        /// </summary>
        private static void Set(Component oComponent, params object[] aoFieldsAndValues)
        {
            LevelScene.LinkLater(SceneKit.Set(oComponent, aoFieldsAndValues));
        }

        /// <summary>
        /// An object with a box collider (a trigger or not) at a position.
        /// </summary>
        private static GameObject Box(string sName, Vector3 v3Position, Vector3 v3Size, bool bTrigger, params Type[] aoComponents)
        {
            GameObject oObject = SceneKit.Obj(sName, null, typeof(BoxCollider));
            oObject.transform.position = v3Position;
            oObject.GetComponent<BoxCollider>().size = v3Size;
            oObject.GetComponent<BoxCollider>().isTrigger = bTrigger;
            foreach (Type oType in aoComponents)
            {
                oObject.AddComponent(oType);
            }
            return oObject;
        }

        /// <summary>
        /// An object the sun's ray hits: a 1x1 box collider on the puzzle layer.
        /// </summary>
        private static GameObject SunTarget(string sName, Vector3 v3Position, params Type[] aoComponents)
        {
            GameObject oObject = Box(sName, v3Position, Vector3.one, false, aoComponents);
            oObject.layer = PuzzleLayer;
            return oObject;
        }

        /// <summary>
        /// A mesh renderer with its material, on a new object or an existing one.
        /// </summary>
        private static GameObject Rendered(string sName, Transform oParent, params Type[] aoComponents)
        {
            return Rendered(SceneKit.Obj(sName, oParent, aoComponents));
        }

        private static GameObject Rendered(GameObject oObject)
        {
            if (oObject.GetComponent<MeshRenderer>() == null)
            {
                oObject.AddComponent<MeshRenderer>();
            }
            oObject.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            return oObject;
        }

        private static Animator Animated(GameObject oObject, AnimatorGraph oGraph)
        {
            Animator oAnimator = oObject.GetComponent<Animator>();
            oAnimator.runtimeAnimatorController = oGraph;
            return oAnimator;
        }

        /// <summary>
        /// An Animator graph Boot → FadeIn → Loop, FadeOut back to Boot (the crystals' and gems' light).
        /// </summary>
        private static AnimatorGraph FadeGraph(params StateMachineBehaviour[] aoBootBehaviours)
        {
            return new AnimatorGraph()
                .AddState("Boot", 1.0f, true, aoBootBehaviours).AddState("FadeIn", 0.5f, false).AddState("Loop", 1.0f, true).AddState("FadeOut", 0.5f, false)
                .AddAnyStateTransition("FadeIn", false, AnimatorGraph.Trigger("FadeIn"))
                .AddAnyStateTransition("Loop", false, AnimatorGraph.Trigger("Loop"))
                .AddAnyStateTransition("FadeOut", false, AnimatorGraph.Trigger("FadeOut"))
                .AddTransition("FadeOut", "Boot", 1.0f);
        }

        /// <summary>
        /// An Animator graph Human, God and a lit state, on the triggers Animate, Reset, GoToGod and GoToHuman.
        /// </summary>
        private static AnimatorGraph TriggerGraph(string sLitState)
        {
            return new AnimatorGraph()
                .AddState("Human", 1.0f, true).AddState(sLitState, 1.0f, false).AddState("God", 1.0f, true)
                .AddAnyStateTransition(sLitState, false, AnimatorGraph.Trigger("Animate"))
                .AddAnyStateTransition("Human", false, AnimatorGraph.Trigger("Reset"))
                .AddAnyStateTransition("God", false, AnimatorGraph.Trigger("GoToGod"))
                .AddAnyStateTransition("Human", false, AnimatorGraph.Trigger("GoToHuman"));
        }

        /// <summary>
        /// A cinematic with no sequence of its own (it only tells that it started).
        /// </summary>
        private static Cinematic SimpleCinematic(string sName)
        {
            return LevelScene.LinkLater(SceneKit.Obj(sName, null, typeof(Cinematic)).GetComponent<Cinematic>());
        }
        #endregion
    }
}
