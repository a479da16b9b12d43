/*
 * Runs the scene components one at a time against the simulated host. Most tests reset the host
 * with a fresh save folder and wire a component by hand: fields and child objects are set on an
 * inactive GameObject through Scene.Set and Scene.Child, then SetActive(true) wakes it. The other
 * tests boot the game or start a run and take objects from GameObjectPoolMgr. Time then moves in
 * Scene.Frame steps through Host.Step or Host.Advance. The checks compare positions, angles,
 * colours, particle counts and pool counts within tolerances, and most tests end by requiring
 * Host.errors to be empty.
 */
using System;
using System.Collections.Generic;
using EZCameraShake;
using Qarth;
using SydaTia.Example;
using SydaTia.Game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace SydaTia.Tests
{
    /// <summary>
    /// The scene components that no other script calls: each built as the scene would (fields set before the object
    /// wakes), called as its callers would, run for some frames and checked against what its comments describe.
    /// </summary>
    public class ComponentTests
    {
        /// <summary>
        /// Every timed check in this class advances host time through this or Host.Step with
        /// Scene.Frame, so the durations below are simulated seconds, not wall time.
        /// </summary>
        static void Frames(float seconds)
        {
            Host.Advance(seconds, Scene.Frame);
        }

        // An inactive scene object: its fields are set before Awake, which runs on SetActive(true).
        static GameObject Inactive(string name)
        {
            // A new GameObject starts active, so it is switched off before any component is added;
            // otherwise each Awake would run before the test sets the fields.
            var go = new GameObject(name);
            go.SetActive(false);
            return go;
        }

        static SpriteRenderer Sprite(GameObject parent, string name)
        {
            return Scene.Child(parent, name, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        }

        /// <summary>
        /// Each channel, alpha included, must be within the tolerance on its own. For example, with
        /// 0.02, (1, 0.51, 0.5, 1) matches (1, 0.5, 0.5, 1) but (1, 0.53, 0.5, 1) does not.
        /// </summary>
        static void Near(Color expected, Color actual, float tolerance = 0.02f)
        {
            Assert.True(Math.Abs(expected.r - actual.r) <= tolerance && Math.Abs(expected.g - actual.g) <= tolerance &&
                Math.Abs(expected.b - actual.b) <= tolerance && Math.Abs(expected.a - actual.a) <= tolerance,
                "expected " + expected + ", got " + actual);
        }

        /// <summary>
        /// Unlike the colour check, this bounds the Euclidean distance, so one tolerance covers all
        /// three axes together.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
        {
            Assert.True(Vector3.Distance(expected, actual) <= tolerance, "expected " + expected + ", got " + actual);
        }

        /// <summary>
        /// DeltaAngle wraps the difference into -180..180, so Angle(-90, 270) passes and readings
        /// of 0 to 360 can be compared with negative expectations.
        /// </summary>
        static void Angle(float expected, float actual, float tolerance = 0.5f)
        {
            Assert.True(Mathf.Abs(Mathf.DeltaAngle(expected, actual)) <= tolerance, "expected angle " + expected + ", got " + actual);
        }

        // The camera rig: a root moved by CameraControl, a camera under it carrying the EZ Camera Shake shaker.
        static CameraControl CameraRig()
        {
            // Both objects stay inactive while m_CamRoot is set, so CameraControl wakes already
            // holding its root. The root is activated first, so the camera and shaker under it are
            // awake by the time CameraControl wakes.
            var control = Inactive("CameraControl");
            var camRoot = Inactive("CamRoot");
            Scene.Child(camRoot, "Main Camera", typeof(Camera), typeof(CameraShaker));
            Scene.Set(control.AddComponent<CameraControl>(), "m_CamRoot", camRoot);
            camRoot.SetActive(true);
            control.SetActive(true);
            return CameraControl.S;
        }

        // The largest distance of the transform from its local origin over the given seconds of frames.
        static float MaxOffset(Transform t, float seconds)
        {
            float max = 0f;
            // The 1e-4 threshold absorbs float rounding from the repeated subtraction, so the loop
            // runs about seconds / Scene.Frame frames instead of an extra one for a tiny leftover.
            for (float left = seconds; left > 1e-4f; left -= Scene.Frame)
            {
                Host.Step(Scene.Frame);
                // The offset is measured from the local origin, where the camera rests under its
                // root when it is not shaking.
                max = Math.Max(max, t.localPosition.magnitude);
            }
            return max;
        }

        [Fact]
        public void BGColorToolTweensTheBackgroundColoursWhenSpaceIsPressed()
        {
            // BGColorTool builds its background from the SceneBG prefab, so the prefab with its
            // BGItem and renderer is registered before BGColorTool.S is first used.
            Host.Reset(Game.NewSaveFolder());
            var prefab = Host.CreatePrefab("SceneBG");
            Scene.Set(prefab.AddComponent<BGItem>(), "m_Render", prefab.AddComponent<SpriteRenderer>());
            new GameObject("EffectDebug").AddComponent<EffectDebug>();

            var tool = BGColorTool.S;
            tool.topColor = Color.white;
            tool.bottomColor = Color.black;
            // The tool holds a copy, not the prefab, and its two colours go into the copy's
            // material as _MainColor and _SecondColor.
            var bg = (BGItem)Scene.Get(tool, "m_BG");
            Assert.NotNull(bg);
            Assert.NotSame(prefab, bg.gameObject);
            var material = ((SpriteRenderer)Scene.Get(bg, "m_Render")).material;
            Assert.True(material.GetColor("_MainColor") == Color.white && material.GetColor("_SecondColor") == Color.black);

            // The space key starts tweens from white to red on top and from black to blue at the
            // bottom. They are halfway, at (1, 0.5, 0.5) and (0, 0, 0.5), after 1.5 seconds and
            // finished by 3.1.
            Host.PressKey(KeyCode.Space);
            Frames(1.5f);
            Near(new Color(1f, 0.5f, 0.5f), tool.topColor, 0.03f);
            Near(new Color(0f, 0f, 0.5f), tool.bottomColor, 0.03f);
            Frames(1.6f);
            Near(Color.red, tool.topColor, 0.001f);
            Near(Color.blue, tool.bottomColor, 0.001f);
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void EffectContolPlacesEffectsAndTheyAreRecycledWhenDone()
        {
            // Game.Boot provides the pools and the effect root. The Effect_Hit cache count is read
            // first, so the check can show that the two Effect_Hit plays take two objects;
            // Effect_Hit2 comes from another pool and does not count.
            Game.Boot();
            var effects = EffectContol.S;
            var root = GameplayMgr.S.trsRootEffect;
            int cached = GameObjectPoolMgr.S.GetCacheCount("Effect_Hit");

            effects.PlayEffect(new Vector3(1f, 2f, 0f), "Effect_Hit");
            // Each play appends the new effect as the last child of its parent: the effect
            // controller's own transform when no parent is given, otherwise the given root.
            var inWorld = effects.transform.GetChild(effects.transform.childCount - 1);
            effects.PlayEffect(root, new Vector3(0.5f, 0f, 0f), "Effect_Hit");
            var local = root.GetChild(root.childCount - 1);
            effects.PlayEffect(root, new Vector3(0f, -0.5f, 0f), "Effect_Hit2", Color.green);
            var tinted = root.GetChild(root.childCount - 1);

            // Without a parent the given position is a world position; with a parent it is local
            // to that parent.
            Near(new Vector3(1f, 2f, 0f), inWorld.position);
            Near(new Vector3(0.5f, 0f, 0f), local.localPosition);
            Near(new Vector3(0f, -0.5f, 0f), tinted.localPosition);
            Assert.Equal("Effect_Hit2", tinted.name);
            var par = tinted.GetComponent<ParticleSystem>();
            Assert.True(par.main.startColor.color == Color.green);
            foreach (var eff in new[] { inWorld, local, tinted })
            {
                Assert.True(eff.gameObject.activeInHierarchy);
                Assert.Single(eff.GetComponents<ParticleCtrller>());
                Assert.True(eff.GetComponent<ParticleSystem>().isPlaying);
            }
            Assert.Equal(cached - 2, GameObjectPoolMgr.S.GetCacheCount("Effect_Hit"));

            // Within a second each effect is switched off and put back under its pool object,
            // named Pool_ plus the effect name, and the cache count returns to its starting value.
            Frames(1f);
            foreach (var eff in new[] { inWorld, local, tinted })
            {
                Assert.False(eff.gameObject.activeInHierarchy);
                Assert.Equal("Pool_" + eff.name, eff.parent.name);
            }
            Assert.Equal(cached, GameObjectPoolMgr.S.GetCacheCount("Effect_Hit"));
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void ElementParTurnsItsRootsUntilTheDistanceAndReturnsEverythingTwoSecondsLater()
        {
            Game.Boot();
            int windCached = GameObjectPoolMgr.S.GetCacheCount("WindPar");
            var obj = GameObjectPoolMgr.S.Allocate("ElementPar");
            // The ElementPar is moved under the gameplay manager before Play, as a caller would
            // place it.
            obj.transform.SetParent(GameplayMgr.S.transform);
            var par = obj.GetComponent<ElementPar>();
            var left = (Transform)Scene.Get(par, "m_MotionRoot_L");
            var right = (Transform)Scene.Get(par, "m_MotionRoot_R");
            bool stopped = false;
            // Play puts a WindPar at the given point under each motion root. It then turns the
            // left root positive and the right root negative: 90 and -90 degrees at 0.5 seconds,
            // then 180 by 1.1 seconds, where they hold.
            par.Play(new Vector3(1f, 2f, 0f), ElementParType.WindPar, 180f, () => stopped = true);

            var windL = left.GetChild(0);
            var windR = right.GetChild(0);
            Assert.Equal("WindPar", windL.name);
            Near(new Vector3(1f, 2f, 0f), windL.position);
            Near(new Vector3(1f, 2f, 0f), windR.position);

            Frames(0.5f);
            Angle(90f, left.localEulerAngles.z, 1f);
            Angle(-90f, right.localEulerAngles.z, 1f);
            Frames(0.6f);
            Angle(180f, left.localEulerAngles.z, 3.5f);
            float turned = left.localEulerAngles.z;
            // A second later the angle is unchanged and nothing has been returned yet.
            Frames(1f);
            Assert.Equal(turned, left.localEulerAngles.z);
            Assert.False(stopped);
            Assert.True(obj.activeInHierarchy);

            // By 3.3 seconds after Play the callback has run and the ElementPar and both WindPars
            // are back in their pools. Both roots are reset to no rotation, ready for the next
            // use.
            Frames(1.2f);
            Assert.True(stopped);
            Assert.False(obj.activeInHierarchy);
            Assert.Equal("Pool_ElementPar", obj.transform.parent.name);
            Assert.Equal("Pool_WindPar", windL.parent.name);
            Assert.Equal("Pool_WindPar", windR.parent.name);
            Assert.Equal(windCached + 1, GameObjectPoolMgr.S.GetCacheCount("WindPar"));
            Assert.True(left.localRotation == Quaternion.identity && right.localRotation == Quaternion.identity);
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void RingParTurnsFromItsStartAngleAtItsSpeedUntilStop()
        {
            Host.Reset(Game.NewSaveFolder());
            var go = Inactive("RingPar");
            var ring = go.AddComponent<RingPar>();
            go.SetActive(true);
            // RingPar stays still until Play: half a second after waking, its rotation is
            // untouched.
            Frames(0.5f);
            Assert.True(go.transform.rotation == Quaternion.identity);

            // Play sets the ring to -90 degrees at once, then turns it at 90 degrees per second: 0
            // after one second and 180 after three.
            ring.Play(-90f, 90f, 90f);
            Angle(-90f, go.transform.eulerAngles.z);
            Frames(1f);
            Angle(0f, go.transform.eulerAngles.z);
            Frames(2f);
            Angle(180f, go.transform.eulerAngles.z);

            // Stop returns the ring to its start angle of -90 and leaves speed at 90.
            ring.Stop();
            Frames(0.5f);
            Angle(-90f, go.transform.eulerAngles.z);
            Assert.Equal(90f, ring.speed);
        }

        [Fact]
        public void CenterRotateParSpinsItsRootAndShowsTrailsOnlyWhileTheBurstIsDense()
        {
            Host.Reset(Game.NewSaveFolder());
            var go = Inactive("CenterRotatePar");
            var ps = go.AddComponent<ParticleSystem>();
            // Emitting 100 particles a second with a 0.5-second lifetime keeps about 50 alive once
            // warmed up, and the check requires more than 30.
            var emission = ps.emission;
            emission.rateOverTime = 100f;
            var main = ps.main;
            main.startLifetime = 0.5f;
            var center = go.AddComponent<CenterRotatePar>();
            var motion = Scene.Child(go, "MotionRoot");
            var trails = new[] { Scene.Child(motion, "Trail0"), Scene.Child(motion, "Trail1") };
            Scene.Set(center, "m_MotionRoot", motion.transform);
            Scene.Set(center, "m_ParentPar", ps);
            Scene.Set(center, "m_Trails", trails);
            go.SetActive(true);

            // After half a second the motion root has turned to 240 degrees about x, and the
            // trails are on.
            Frames(0.5f);
            Assert.True(Quaternion.Angle(Quaternion.Euler(240f, 0f, 0f), motion.transform.localRotation) < 1f);
            Assert.True(ps.particleCount > 30);
            Assert.All(trails, t => Assert.True(t.activeSelf));

            // With emission stopped, 0.6 seconds outlives every particle's 0.5-second lifetime,
            // and the trails are switched off as the burst thins.
            ps.Stop();
            Frames(0.6f);
            Assert.All(trails, t => Assert.False(t.activeSelf));

            // Deactivation resets the motion root, so after reactivation a single frame turns it
            // only 8 degrees about x.
            go.SetActive(false);
            Assert.True(motion.transform.localRotation == Quaternion.identity);
            go.SetActive(true);
            Host.Step(Scene.Frame);
            Assert.True(Quaternion.Angle(Quaternion.Euler(8f, 0f, 0f), motion.transform.localRotation) < 0.1f);
        }

        [Fact]
        public void ColorfulParReplaysItsParticlesInTheGivenColour()
        {
            Host.Reset(Game.NewSaveFolder());
            var go = Inactive("Effect_Hit2");
            var ps = go.AddComponent<ParticleSystem>();
            var par = go.AddComponent<ColorfulPar>();
            go.SetActive(true);
            Frames(0.5f);
            Assert.True(ps.particleCount > 0);

            // PlayEffectWithColor clears the live particles at once and sets the start colour.
            // Emission then resumes, and particles are back half a second later.
            par.PlayEffectWithColor(Color.green);
            Assert.Equal(0, ps.particleCount);
            Assert.True(ps.main.startColor.color == Color.green);
            Frames(0.5f);
            Assert.True(ps.isEmitting);
            Assert.True(ps.particleCount > 0);
        }

        [Fact]
        public void GodParPicksAGradientShortensItsLifetimeAndHidesAndShows()
        {
            Host.Reset(Game.NewSaveFolder());
            var go = Inactive("GodPar");
            var ps = go.AddComponent<ParticleSystem>();
            var god = go.AddComponent<GodPar>();
            var gradient1 = new UnityEngine.Gradient();
            var gradient2 = new UnityEngine.Gradient();
            Scene.Set(god, "m_Par", ps);
            Scene.Set(god, "m_Gra1", gradient1);
            Scene.Set(god, "m_Gra2", gradient2);
            go.SetActive(true);

            // Index 0 picks m_Gra1 and index 1 picks m_Gra2; index 2 also leaves m_Gra2 as the
            // start gradient.
            god.SetColor(0);
            Assert.Same(gradient1, ps.main.startColor.gradient);
            god.SetColor(1);
            Assert.Same(gradient2, ps.main.startColor.gradient);
            god.SetColor(2);
            Assert.Same(gradient2, ps.main.startColor.gradient);
            // A length of 0.25 gives a start lifetime of 1.5 seconds.
            god.SetLength(0.25f);
            Assert.Equal(1.5f, ps.main.startLifetime.constant, 4);

            Frames(0.5f);
            Assert.True(ps.particleCount > 0);
            // Hide disables emission and clears the particles at once, so none appear while
            // hidden; Show turns emission back on.
            god.Hide();
            Assert.False(ps.emission.enabled);
            Assert.Equal(0, ps.particleCount);
            Frames(0.5f);
            Assert.Equal(0, ps.particleCount);
            god.Show();
            Frames(0.5f);
            Assert.True(ps.emission.enabled);
            Assert.True(ps.particleCount > 0);
        }

        [Fact]
        public void CameraControlFollowsItsTargetAndShakesFadeOut()
        {
            Host.Reset(Game.NewSaveFolder());
            var control = CameraRig();
            Assert.NotNull(control.gameplayCamera);
            var cam = control.gameplayCamera.transform;
            var target = new GameObject("Target").transform;
            target.position = new Vector3(1f, 2f, 0f);

            // A target alone does not move the camera: until following is switched on, camPosition
            // stays at zero.
            control.AddCamTarget(target);
            Frames(0.1f);
            Near(Vector3.zero, control.camPosition);
            // Once following, the camera reaches the target plus (0, 0.5, -2) within one frame. A
            // target at (1, 2, 0) gives (1, 2.5, -2), and moving it to (-3, 0, 0) gives (-3, 0.5,
            // -2) on the next frame.
            control.SetFollowState(true);
            Host.Step(Scene.Frame);
            Near(new Vector3(1f, 2.5f, -2f), control.camPosition);
            target.position = new Vector3(-3f, 0f, 0f);
            Host.Step(Scene.Frame);
            Near(new Vector3(-3f, 0.5f, -2f), control.camPosition);

            // StartShakeCam moves the camera off its rest point. After StopShakeCam(0.2) and 0.3
            // seconds, the local offset is back to zero and the shaker holds a single shake
            // instance.
            control.StartShakeCam(0.5f, 10f, 0.2f);
            Assert.True(MaxOffset(cam, 0.5f) > 0.01f);
            control.StopShakeCam(0.2f);
            Frames(0.3f);
            Near(Vector3.zero, cam.localPosition, 1e-4f);
            Assert.Single(CameraShaker.Instance.ShakeInstances);

            // ShakeExtraOnce needs no stop call: 0.6 seconds after it starts, the camera is at
            // rest again and its world position is the followed point.
            control.ShakeExtraOnce(0.5f, 15f, 0.2f);
            Assert.True(MaxOffset(cam, 0.3f) > 0.01f);
            Frames(0.3f);
            Near(Vector3.zero, cam.localPosition, 1e-4f);
            Assert.Single(CameraShaker.Instance.ShakeInstances);
            Near(new Vector3(-3f, 0.5f, -2f), cam.position);
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void KimochiFadesTheIconInAfterAWhileAndOutAfterTwoSeconds()
        {
            Host.Reset(Game.NewSaveFolder());
            var go = Inactive("Kimochi");
            var kimochi = go.AddComponent<KimochiCtrller>();
            kimochi.sprHappy = Sprite(go, "Happy");
            kimochi.sprSad = Sprite(go, "Sad");
            kimochi.sprFades = new List<SpriteRenderer> { Sprite(go, "Fade0"), Sprite(go, "Fade1") };
            // The icons start hidden when the object wakes.
            go.SetActive(true);
            Assert.False(kimochi.sprHappy.gameObject.activeSelf || kimochi.sprSad.gameObject.activeSelf);
            Assert.All(kimochi.sprFades, f => Assert.False(f.gameObject.activeSelf));

            // SetKimochii(true) shows the happy icon and the fade sprites. At 0.55 seconds the
            // icon is still transparent while the fade sprites are at alpha 1 and about 0.7; by
            // 1.2 seconds the icon is opaque.
            kimochi.SetKimochii(true);
            Assert.True(kimochi.sprHappy.gameObject.activeSelf);
            Assert.False(kimochi.sprSad.gameObject.activeSelf);
            Assert.All(kimochi.sprFades, f => Assert.True(f.gameObject.activeSelf));
            Frames(0.55f);
            Assert.Equal(0f, kimochi.sprHappy.color.a, 3);
            Assert.Equal(1f, kimochi.sprFades[0].color.a, 3);
            Assert.Equal(0.7f, kimochi.sprFades[1].color.a, 1);
            Frames(0.65f);
            Assert.Equal(1f, kimochi.sprHappy.color.a, 3);

            // By 2.6 seconds everything has faded out, while the icon stays active with its scale
            // back to one.
            Frames(1.4f);
            Assert.Equal(0f, kimochi.sprHappy.color.a, 3);
            Assert.All(kimochi.sprFades, f => Assert.Equal(0f, f.color.a, 3));
            Assert.True(kimochi.sprHappy.gameObject.activeSelf);
            Near(Vector3.one, kimochi.sprHappy.transform.localScale);
        }

        [Fact]
        public void MosquitoFliesInFollowsItsPathAndFallsOnDie()
        {
            Host.Reset(Game.NewSaveFolder());
            // The camera rig is built because Die starts a camera shake, which the test counts on
            // the shaker.
            CameraRig();
            var go = Inactive("Mosquito");
            var mosquito = go.AddComponent<MosquitoCtrller>();
            var normal = Scene.Child(go, "Normal", typeof(SpriteRenderer));
            var die = Scene.Child(go, "Die", typeof(SpriteRenderer));
            go.SetActive(true);
            // On waking, the mosquito is placed off to the side at (5, 3); Show flies it in to
            // (1.8, 3) within half a second.
            Near(new Vector3(5f, 3f, 0f), go.transform.localPosition);

            mosquito.Show();
            Assert.True(mosquito.State && normal.activeSelf && !die.activeSelf);
            Frames(0.5f);
            Near(new Vector3(1.8f, 3f, 0f), go.transform.localPosition);

            // These are the path points it must pass. Over 310 frames each point has to come
            // within 0.1 of the mosquito in some frame, and the mosquito must be seen left of the
            // origin at least once.
            var points = new[] { new Vector3(-2.6f, -0.6f, 0f), new Vector3(2.32f, -0.04f, 0f), new Vector3(-2.03f, -1.19f, 0f),
                new Vector3(2.53f, -2.17f, 0f), new Vector3(-1.3f, 1.72f, 0f) };
            var nearest = new float[points.Length];
            for (int i = 0; i < nearest.Length; i++)
            {
                nearest[i] = float.MaxValue;
            }
            bool mirrored = false;
            for (int frame = 0; frame < 310; frame++)
            {
                float x = go.transform.localPosition.x;
                Host.Step(Scene.Frame);
                // Update mirrors by the side the mosquito was on when it ran, before this frame's tweens.
                Assert.Equal(x < 0 ? -1f : 1f, normal.transform.localScale.x);
                mirrored |= x < 0;
                for (int i = 0; i < points.Length; i++)
                {
                    nearest[i] = Math.Min(nearest[i], Vector3.Distance(points[i], go.transform.localPosition));
                }
            }
            Assert.True(mirrored);
            Assert.All(nearest, d => Assert.True(d < 0.1f, "a path point missed by " + d));

            // Die swaps to the die sprite, shakes the camera once and drops the mosquito straight
            // down: after 1.55 seconds it is at y -10 with its x unchanged, and the die sprite is
            // hidden.
            float diedAtX = go.transform.position.x;
            mosquito.Die();
            Assert.False(mosquito.State || normal.activeSelf);
            Assert.True(die.activeSelf);
            Assert.Single(CameraShaker.Instance.ShakeInstances);
            Frames(1.55f);
            Near(new Vector3(diedAtX, -10f, 0f), go.transform.position);
            Assert.False(die.activeSelf);
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void ShitsFadeInOnShowAndOutOnThrowAway()
        {
            Host.Reset(Game.NewSaveFolder());
            var go = Inactive("Shits");
            var shits = go.AddComponent<ShitsCtrller>();
            shits.ShitRenders = new[] { Sprite(go, "Shit0"), Sprite(go, "Shit1") };
            shits.ShitParticle = Scene.Child(go, "Particle", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            go.SetActive(true);
            Assert.All(shits.ShitRenders, r => Near(Color.clear, r.color));

            // Show places the pile at (-1.5, -2) and fades the sprites from clear to white. They
            // are at about half colour and half alpha at 0.25 seconds and fully white by 0.55,
            // with the particle emitting.
            shits.Show();
            Near(new Vector3(-1.5f, -2f, 0f), go.transform.localPosition);
            Assert.True(shits.State);
            Frames(0.25f);
            Assert.All(shits.ShitRenders, r => Near(new Color(0.5f, 0.5f, 0.5f, 0.5f), r.color, 0.03f));
            Frames(0.3f);
            Assert.All(shits.ShitRenders, r => Near(Color.white, r.color, 0.001f));
            Assert.True(shits.ShitParticle.isEmitting);

            // ThrowAway stops the particle at once and fades the sprites back to clear within 0.55
            // seconds.
            shits.ThrowAway();
            Assert.False(shits.State);
            Assert.False(shits.ShitParticle.isEmitting);
            Frames(0.55f);
            Assert.All(shits.ShitRenders, r => Near(Color.clear, r.color, 0.001f));
        }

        [Fact]
        public void BtnCDFillsTheMaskWithTheTimeLeftAndHidesAtTheEnd()
        {
            Host.Reset(Game.NewSaveFolder());
            var go = Inactive("Button");
            var cd = go.AddComponent<BtnCDCtrller>();
            var mask = Scene.Child(go, "Mask", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            var text = Scene.Child(go, "CD", typeof(RectTransform), typeof(Text)).GetComponent<Text>();
            Scene.Set(cd, "_imgMask", mask);
            Scene.Set(cd, "_txtCd", text);
            go.SetActive(true);
            Assert.False(cd.IsBtnInCD);

            // SetCd(10, 3) gives a mask fill of 0.7 and the text 7, consistent with 7 of 10
            // seconds left. The fill is 7 / 10, and the text is unchanged after 0.1 seconds.
            cd.SetCd(10, 3);
            Frames(0.1f);
            Assert.Equal(0.7f, mask.fillAmount, 4);
            Assert.Equal("7", text.text);
            Assert.True(cd.IsBtnInCD && mask.gameObject.activeSelf && text.gameObject.activeSelf);

            // With the second value equal to the first, nothing is left, so the cooldown ends at
            // once and the mask and text are hidden.
            cd.SetCd(10, 10);
            Assert.False(cd.IsBtnInCD || mask.gameObject.activeSelf || text.gameObject.activeSelf);
        }

        [Fact]
        public void ScoreItemOpensRegistersAndClosesAndABossItemTakesTenHits()
        {
            // Starting a run provides LevelMgr and the pools; the ScoreItem prefab is wired by
            // hand and added as its own pool.
            MainRunTests.Start();
            var prefab = Host.CreatePrefab("ScoreItem");
            var template = prefab.AddComponent<ScoreItem>();
            Scene.Set(template, "m_Sprite", prefab.AddComponent<SpriteRenderer>());
            Scene.Set(template, "m_Mask", Scene.Child(prefab, "Mask"));
            Scene.Set(template, "m_MaskOpposite", Scene.Child(prefab, "MaskOpposite"));
            Scene.Set(template, "m_BoxCollider2D", Scene.Child(prefab, "Score", typeof(BoxCollider2D)).GetComponent<BoxCollider2D>());
            GameObjectPoolMgr.S.AddPool("ScoreItem", prefab, 2, 1);
            var scores = LevelMgr.S.ScoreControl.scoreDic;
            int turn = LevelMgr.S.m_IsLeft;

            var item = GameObjectPoolMgr.S.Allocate("ScoreItem").GetComponent<ScoreItem>();
            // Init parents the item under the entity root and starts it turned -560 degrees times
            // the direction, so the sign follows m_IsLeft.
            item.Init(7, 0);
            Assert.Same(GameplayMgr.S.trsRootEntity, item.transform.parent);
            Angle(-560f * turn, item.transform.localEulerAngles.z);
            Frames(0.6f);
            var mask = ((GameObject)Scene.Get(item, "m_Mask")).transform;
            var opposite = ((GameObject)Scene.Get(item, "m_MaskOpposite")).transform;
            var box = (BoxCollider2D)Scene.Get(item, "m_BoxCollider2D");
            // After 0.6 seconds the mask opening has settled at one of 60, 63 or 67 degrees, and
            // the opposite mask mirrors it.
            float degree = mask.localEulerAngles.z;
            Assert.Contains(Mathf.RoundToInt(degree), new[] { 60, 63, 67 });
            Angle(-degree, opposite.localEulerAngles.z);
            // The collider width follows the opening. For 60 degrees, (sqrt(3.4 * 3.4 / 2) - cos
            // 60 * 3.4) * 2 = (2.404 - 1.7) * 2, about 1.408.
            float side = (Mathf.Sqrt(3.4f * 3.4f / 2f) - Mathf.Cos(degree * Mathf.Deg2Rad) * 3.4f) * 2f;
            Assert.Equal(side, box.size.x, 3);
            Assert.Same(item, scores[7]);

            int score = LevelMgr.S.Score;
            // A hit unregisters the item, disables its collider and adds a point. 0.6 seconds
            // later the mask is closed to 2 degrees and the item is back in its pool.
            item.Hit();
            Assert.False(scores.ContainsKey(7) || box.enabled);
            Assert.Equal(score + 1, LevelMgr.S.Score);
            Frames(0.6f);
            Angle(2f, mask.localEulerAngles.z);
            Assert.Equal("Pool_ScoreItem", item.transform.parent.name);

            var boss = GameObjectPoolMgr.S.Allocate("ScoreItem").GetComponent<ScoreItem>();
            // isBoss is set after Init. After 0.6 seconds the item has turned to -756 degrees
            // times the direction, which is 36 more than two full turns.
            boss.Init(9, 0);
            boss.isBoss = true;
            Frames(0.6f);
            Angle(-720f * turn - 36f * turn, boss.transform.localEulerAngles.z, 1.5f);
            Assert.Same(boss, scores[9]);
            // Attack follows every hit; m_Hp starts at 10 and drops by one each time. After nine
            // hits the sprite colour is 90 percent of the way from 1d1d1d to its target colour.
            boss.Attack();
            Assert.Equal(10, (int)Scene.Get(boss, "m_Hp"));
            score = LevelMgr.S.Score;
            for (int hit = 1; hit < 10; hit++)
            {
                boss.Hit();
                boss.Attack();
                Assert.Equal(10 - hit, (int)Scene.Get(boss, "m_Hp"));
            }
            var sprite = (SpriteRenderer)Scene.Get(boss, "m_Sprite");
            Near(Color.Lerp(Helper.String2ColorHex("1d1d1d"), (Color)Scene.Get(boss, "m_TargetColor"), 0.9f), sprite.color, 0.001f);
            Assert.True(scores.ContainsKey(9) && boss.gameObject.activeInHierarchy);
            // The tenth hit removes the boss from the dictionary and switches it off.
            boss.Hit();
            boss.Attack();
            Assert.False(scores.ContainsKey(9) || boss.gameObject.activeInHierarchy);
            // A point for each hit, and the removal counts one more, as for the table's bosses.
            Assert.Equal(score + 11, LevelMgr.S.Score);
            // Reused from the pool, it starts again with ten hit points.
            GameObjectPoolMgr.S.Allocate("ScoreItem").GetComponent<ScoreItem>().Init(9, 0);
            // The check reads the old reference, so it relies on the pool handing back that same
            // object.
            Assert.Equal(10, (int)Scene.Get(boss, "m_Hp"));
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void ScoreFloatMsgPanelShowsItsTextMovesAndClosesItself()
        {
            Game.Boot();
            var template = ((GameObject)Host.LoadAsset("ScoreFloatMsgPanel")).GetComponent<ScoreFloatMsgPanel>();
            // m_OriginPosition is set on the loaded template, so a panel opened from it starts its
            // label there.
            Scene.Set(template, "m_OriginPosition", new Vector2(0f, -1f));

            // OpenPanel passes the text and 2 to the panel. 0.15 seconds in, the label's y is
            // halfway between its start and 2, to one decimal.
            var panel = UIMgr.S.OpenPanel(UIID.ScoreFloatMsgPanel, "+3", 2f);
            var label = (Text)Scene.Get(panel, "m_FloatMsgLabel");
            Assert.Equal("+3", label.text);
            float startY = label.transform.position.y;
            Frames(0.15f);
            Assert.Equal((startY + 2f) / 2f, label.transform.position.y, 1);
            Assert.Same(panel, UIMgr.S.FindPanel(UIID.ScoreFloatMsgPanel));

            // By 0.35 seconds the panel has closed itself, clearing its text and putting the label
            // back at the template's origin, (0, -1).
            Frames(0.2f);
            Assert.Null(UIMgr.S.FindPanel(UIID.ScoreFloatMsgPanel));
            Assert.Equal(string.Empty, label.text);
            Near(new Vector3(0f, -1f, 0f), label.transform.position);
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void SpriteSilhouetteHelperPutsTheSilhouetteMaterialAndTintOnTheImage()
        {
            Host.Reset(Game.NewSaveFolder());
            var material = new Material(Shader.Find("Sprites/Silhouette"));
            // The material is registered as Spirite_Silhouette_mat, and the helper puts that same
            // instance on the image.
            Host.RegisterAsset("Spirite_Silhouette_mat", material);
            var image = new GameObject("Icon", typeof(RectTransform), typeof(Image)).GetComponent<Image>();

            SpriteSilhouetteHelper.SetSilhouetteWithColor(new Color32(8, 41, 107, 255), ref image, ResLoader.Allocate("Test"));
            Assert.Same(material, image.material);
            Assert.Equal("Sprites/Silhouette", image.material.shader.name);
            // The Color32 (8, 41, 107, 255) is compared after conversion to a float Color, with
            // each channel divided by 255.
            Near(new Color32(8, 41, 107, 255), image.color, 0.001f);
        }
    }
}
