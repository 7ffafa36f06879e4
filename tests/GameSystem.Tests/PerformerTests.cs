/*
 * Tests the performer system against a hero asset loaded from JSON: poses, actions driven by an
 * animator state script, states counting down over frames, and effect objects that follow targets
 * or fly to them. SpawnHero writes the asset and builds an inactive prefab with a body, a hand, an
 * audio source, an animator link and a HeroPerformer. It then wires the follower effect into two
 * vfx settings and spawns the hero from its setting. Tests change the loaded setting objects in
 * place between events, and Frame.Step advances time in fixed steps so positions and countdowns
 * can be checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Utility;
using Utility.GameSystem.PerformerSystem;
using Utility.PoolSystem;
using Xunit;
using Relations = Utility.GameSystem.PerformerSystem.PerformVFXSetting.TargetRelationTypes;
using Prefers = Utility.GameSystem.PerformerSystem.PerformVFXSetting.TargetPreferTypes;

namespace GameSystem.Tests
{
    [Collection("Global")]
    public class PerformerTests
    {
        /// <summary>
        /// Builds a trigger's JSON from its type and key; the $$$ raw string below needs three
        /// braces to splice it in, so the JSON's own braces stay literal.
        /// </summary>
        private static string Trigger(string type, string key) => $$"""{"type":"{{type}}","key":"{{key}}"}""";

        // Poses Walk and Idle, action Atk (a 1 s clip; at 0.5 s it plays Swing and raises Hit,
        // which spawns an effect at the hand until Atk exits), state Burn (1 s; red body for 0.5 s;
        // Sizzle at 0.5 s) and state Shoot (Fire spawns a flight, Hit a follower).
        private static readonly string HeroJson = $$$"""
            {"$type":"Utility.GameSystem.PerformerSystem.PerformerSettingObject, Utility.GameSystem",
             "customEvents":["Hit","Fire"],"defaultPerform":"Idle","performs":[
              {"key":"Walk","type":"Pose","animSettings":[{"anim":{"m_Length":1}}]},
              {"key":"Idle","type":"Pose","animSettings":[{"anim":{"m_Length":2}}]},
              {"key":"Atk","type":"Action","animType":"ThreePhase","animSettings":[{"anim":{"m_Length":1}}],
               "customTimePoints":[{"key":"Strike","time":0.5}],
               "sfxSettings":[{"audioClip":{"m_Name":"Swing"},"trigger_start":{{{Trigger("TimePoint", "Strike")}}}}],
               "eventSettings":[{"eventKey":"Hit","trigger_start":{{{Trigger("TimePoint", "Strike")}}}}],
               "vfxSettings":[{"spawnAnchor":"Body/Hand","despawnType":"ByEvent","trigger_start":{{{Trigger("Event", "Hit")}}}}]},
              {"key":"Burn","type":"State","defaultLength":1,"customTimePoints":[{"key":"Tick","time":0.5}],
               "sfxSettings":[{"audioClip":{"m_Name":"Sizzle"},"trigger_start":{{{Trigger("TimePoint", "Tick")}}}}],
               "materialSettings":[{"material":{"m_Name":"Red"},"spawnAnchor":"Body","despawnType":"ByTime","despawnTime":0.5}]},
              {"key":"Shoot","type":"State","vfxSettings":[{"trigger_start":{{{Trigger("Event", "Fire")}}}},
               {"trigger_start":{{{Trigger("Event", "Hit")}}}}]}]}
            """;

        /// <summary>
        /// A game's performer type: can hide effects, and keeps the ones it spawns for the test.
        /// </summary>
        public class HeroPerformer : Performer
        {
            /// <summary>
            /// Every effect SpawnVFX returned, in spawn order; tests clear it between rounds and
            /// read Single or Last.
            /// </summary>
            public readonly List<VFXPerformObject> spawned = new List<VFXPerformObject>();

            /// <summary>
            /// Called only after the flight loop, so only the last Fire sees effects hidden.
            /// </summary>
            public void HideVFX() => EnableVFX = false;

            /// <summary>
            /// The base spawns the effect first, then it is recorded.
            /// </summary>
            protected override VFXPerformObject SpawnVFX(Perform perform, PerformVFXSetting vfx)
            {
                var obj = base.SpawnVFX(perform, vfx);
                spawned.Add(obj);
                return obj;
            }
        }

        /// <summary>
        /// A follower that notes the performer's time points and events it hears.
        /// </summary>
        public class Listener : FollowPerformObject
        {
            /// <summary>
            /// Time points and events in the order they arrive; the action test expects Hit, Strike
            /// and then Fire.
            /// </summary>
            public readonly List<string> heard = new List<string>();
            protected override void OnPerformerTimePoint(Perform perform, string timePoint) => heard.Add(timePoint);
            protected override void OnPerformerEvent(string eventKey) => heard.Add(eventKey);
        }

        /// <summary>
        /// A hit effect that counts its spawns.
        /// </summary>
        public class Spark : FollowPerformObject
        {
            /// <summary>
            /// Static, so it counts across every pooled instance; the test resets it after firing.
            /// </summary>
            public static int spawns;

            protected override void OnSpawn(PoolEventContext context)
            {
                base.OnSpawn(context);
                spawns++;
            }
        }

        // The asset is loaded from JSON; the prefabs it names are built here, inactive as assets are.
        private static HeroPerformer SpawnHero(TestScene scene)
        {
            TestAssets.NewFolder();
            TestAssets.Write("Hero", HeroJson);
            // Loads the JSON just written as a PerformerSettingObject.
            var asset = Resources.Load<PerformerSettingObject>("Hero");

            var prefab = scene.Add("Hero");
            prefab.SetActive(false);
            prefab.AddComponent<AudioSource>();
            var body = new GameObject("Body");
            body.transform.SetParent(prefab.transform);
            // The body starts with a material named Blue, which the Burn state swaps for Red and
            // then restores.
            body.AddComponent<Renderer>().sharedMaterials = new[] { new Material { name = "Blue" } };
            var hand = new GameObject("Hand").transform;
            hand.SetParent(body.transform);
            // The hand sits at (1, 2, 0) under the body, where the Atk effect must appear.
            hand.localPosition = new Vector3(1, 2, 0);
            var performer = prefab.AddComponent<HeroPerformer>();
            // PerformerAnimator links the performer to an animator, and the performer also gets
            // the asset and the animator in its own list.
            var link = prefab.AddComponent<PerformerAnimator>();
            (link.performer, link.animator) = (performer, prefab.AddComponent<Animator>());
            ((IPerformerInternal)performer).SettingObj = asset;
            ((IPerformerInternal)performer).AnimatorList.Add(link.animator);
            // The asset points at this prefab, so spawning from its setting builds this hero.
            asset.generated.prefab = prefab;

            // One hard-following Listener prefab serves as both Atk's effect (performs[2]) and
            // Shoot's second effect (performs[4]), counted by their order in the JSON.
            var follower = Effect<Listener>(scene);
            (follower.IsFollow, follower.IsHardFollow) = (true, true);
            asset.performs[2].vfxSettings[0].prefab = asset.performs[4].vfxSettings[1].prefab = follower;
            return scene.Add(Performer.Spawn(asset.GetSetting()) as HeroPerformer);
        }

        private static T Effect<T>(TestScene scene) where T : VFXPerformObject
        {
            // Makes an inactive prefab named after T that holds one effect. Targeted effects get
            // empty company and hit lists, so tests can add to them.
            var prefab = scene.Add(typeof(T).Name);
            prefab.SetActive(false);
            var effect = prefab.AddComponent<T>();
            if (effect is TargetedPerformObject flight)
                (flight.CompanyPerformObjects, flight.HitPerformGameObjects) = (new List<GameObject>(), new List<GameObject>());
            return effect;
        }

        [Fact]
        public void Performer_SpawnsInItsDefaultPose_AndRunsActionsWithTheirTimePointsTriggersAndSpeed()
        {
            using var scene = new TestScene();
            var hero = SpawnHero(scene);
            var animator = hero.GetComponent<Animator>();
            // PoseIndex follows the JSON order, so Idle, the default perform, is 1 and Walk is 0.
            Assert.Equal((1, "Idle"), (animator.GetInteger("PoseIndex"), hero.CurrentPose.Setting.Key));
            // Handed back by the pool, its animator still reports Idle.
            hero.Despawn();
            // Spawning the same setting again hands back the hero that was just despawned.
            Assert.Same(hero, Performer.Spawn(hero.Setting));
            Assert.Equal("Idle", hero.CurrentPose?.Setting.Key);
            hero.EnterPose("Walk");
            Assert.Equal(0, animator.GetInteger("PoseIndex"));
            Assert.True(hero.IsInPose("Walk"));

            hero.EnterAction("Atk");
            // NextActionIndex counts every perform in JSON order, so Atk, the third, is 2;
            // ExitAction sets it to −1.
            Assert.Equal(2, animator.GetInteger("NextActionIndex"));
            // The animator plays the action's state, whose script runs the perform.
            var state = ScriptableObject.CreateInstance<PerformerAnimatorStateScript>();
            state.performKey = "Atk";
            // The test drives the state script by hand with the hero's animator, as the animator
            // would while the state plays.
            state.OnStateEnter(animator, default, 0);
            Assert.True(hero.IsInAction("Atk"));
            // A normalizedTime of 0.6 on the 1 s clip passes the Strike point at 0.5, which plays
            // Swing and raises Hit, and Hit spawns the hand effect.
            state.OnStateUpdate(animator, new AnimatorStateInfo { normalizedTime = 0.6f }, 0);
            Assert.Equal("Swing", hero.GetComponent<AudioSource>().PlayedOneShots.Single().clip.name);
            var effect = Assert.Single(hero.spawned);
            // The effect spawns at the hand's world position.
            TestScene.Near(hero.GetTransform("Body/Hand").position, effect.transform.position);
            Assert.Same(effect, PerformObject.GetObj(effect.Id));
            hero.InvokeEvent("Fire");
            Assert.Equal(new[] { "Hit", "Strike", "Fire" }, ((Listener)effect).heard);

            hero.ExitAction();
            Assert.Equal(-1, animator.GetInteger("NextActionIndex"));
            state.OnStateExit(animator, default, 0);
            // With despawn type ByEvent, the effect ends when the Atk state exits.
            Assert.False(effect.gameObject.activeSelf);

            hero.TimeScale = 0.5f;
            hero.AnimSpeed = 3;
            // The actual speed is AnimSpeed times TimeScale: 3 × 0.5 = 1.5.
            Assert.Equal(1.5f, hero.ActualAnimSpeed);
        }

        [Fact]
        public void EnterState_CountsDownOverFrames_WithItsTimedTriggers_AndRepeatsByMode()
        {
            using var scene = new TestScene();
            var hero = SpawnHero(scene);
            var renderer = hero.GetTransform("Body").GetComponent<Renderer>();
            hero.EnterState("Burn");
            Assert.Equal("Red", renderer.sharedMaterials[0].name);
            // Six steps of 0.1 s pass 0.5 s, so Red has timed out back to Blue and Sizzle has
            // played at the Tick point.
            Frame.Step(0.1f, 6);
            Assert.Equal(("Blue", "Sizzle"), (renderer.sharedMaterials[0].name, hero.GetComponent<AudioSource>().PlayedOneShots.Last().clip.name));
            Assert.True(hero.IsInState("Burn"));
            // Five more steps pass 1 s and end the state.
            Frame.Step(0.1f, 5);
            Assert.False(hero.IsInState("Burn"));

            // A state with 1 s left entered again for 2 s: the lifetimes each mode leaves.
            var expected = new Dictionary<PerformSetting.StateRepeatModes, float[]>
            {
                [PerformSetting.StateRepeatModes.Reenter] = new[] { 2f },
                [PerformSetting.StateRepeatModes.Ignore] = new[] { 1f },
                [PerformSetting.StateRepeatModes.Independent] = new[] { 1f, 2f },
                [PerformSetting.StateRepeatModes.AddLength] = new[] { 3f },
                [PerformSetting.StateRepeatModes.OverrideLength] = new[] { 2f },
                [PerformSetting.StateRepeatModes.TakeLongerLength] = new[] { 2f },
                [PerformSetting.StateRepeatModes.TakeShorterLength] = new[] { 1f },
            };
            // The mode is set on the loaded setting object before each pair of entries; only
            // Independent keeps two states.
            foreach (var (mode, lifetimes) in expected)
            {
                hero.Setting.GetPerform("Burn").SettingObject.stateRepeatMode = mode;
                hero.EnterState("Burn", 1);
                hero.EnterState("Burn", 2);
                Assert.Equal(lifetimes, hero.GetStates("Burn").Select(s => s.LifeCountdown));
                // Thirteen steps of 0.25 s are 3.25 s, past the longest lifetime of 3 s, so no
                // state is left before the next mode.
                Frame.Step(0.25f, 13);
                Assert.Equal(0, hero.GetStateCount());
            }
        }

        [Fact]
        public void EffectObjects_FollowTheirTarget_AndFlightsReachTheirsAndHitThem()
        {
            using var scene = new TestScene();
            var hero = SpawnHero(scene);
            var target = scene.Add("Target", new Vector3(0, 0, 10)).transform;
            var shoot = hero.EnterState("Shoot", -1);
            // Targets added to the state are what its effects follow or fly to.
            shoot.TargetList.Add(new PosRef(target));
            // Hit spawns Shoot's second effect, the Listener wired in SpawnHero.
            hero.InvokeEvent("Hit");
            var follower = (FollowPerformObject)hero.spawned.Single();
            follower.SetTarget(target);
            target.position = new Vector3(3, 0, 10);
            Frame.Step(0.02f);
            // After the target moves, one 0.02 s step brings the hard follower onto it.
            TestScene.Near(target.position, follower.transform.position);

            // Flat launches, and the test arc to a target as high as its arc, straight above, or
            // bending at once.
            var flat = Effect<Bezier3TargetedPerformObject>(scene);
            (flat.startAngle, flat.endAngle) = (0, 0);
            var flatArc = Effect<ParabolicTargetedPerformObject>(scene);
            flatArc.startAngle = 0;
            var (arc, bent) = (Effect<TestParabolicTargetedPerformObject>(scene), Effect<TestParabolicTargetedPerformObject>(scene));
            // Its steps are not cut at the target, so the hit distance must span one.
            (arc.MinDistance, bent.MinDistance, bent.TimeRatio) = (0.5f, 0.5f, 0);
            // level is the target at (3, 0, 10); the last rows move it up and to the side.
            var level = target.position;
            var flights = new (TargetedPerformObject, Vector3)[]
            {
                (Effect<LinearTargetedPerformObject>(scene), level), (Effect<LinearScaleTargetedPerformObject>(scene), level),
                (Effect<Bezier3TargetedPerformObject>(scene), level), (Effect<RandomBezier3TargetedPerformObject>(scene), level),
                (Effect<ParabolicTargetedPerformObject>(scene), level), (Effect<RandomParabolicTargetedPerformObject>(scene), level),
                (arc, level), (flat, level), (flatArc, level),
                (arc, new Vector3(3, 5, 10)), (arc, new Vector3(0, 3, 0)), (bent, level),
            };
            // Each prefab in turn becomes Shoot's first effect and is fired at the target, with up
            // to 200 steps of 0.01 s, or 2 s, to hit.
            foreach (var (prefab, at) in flights)
            {
                target.position = at;
                hero.Setting.GetPerform("Shoot").SettingObject.vfxSettings[0].prefab = prefab;
                hero.InvokeEvent("Fire");
                var flight = (TargetedPerformObject)hero.spawned.Last();
                List<Transform> hit = null;
                var (hitAt, scale) = (Vector3.zero, Vector3.zero);
                // The hit callback records the targets hit and the flight's position and scale at
                // that moment.
                flight.ActionOnHitTarget = t => (hit, hitAt, scale) = (t, flight.transform.position, flight.transform.localScale);
                for (var i = 0; i < 200 && hit == null; i++) Frame.Step(0.01f);

                Assert.Same(target, Assert.Single(hit));
                // A beam stays at its start and is stretched to the target.
                var reach = prefab is LinearScaleTargetedPerformObject ? scale.z : Vector3.Distance(Vector3.zero, hitAt);
                // The reach must match the target's distance from the origin, where the hero
                // stands, within the flight's hit distance.
                Assert.True(Math.Abs(reach - target.position.magnitude) <= flight.MinDistance, $"{prefab.name} reached {reach}");
            }

            // A game's performer that hides effects despawns a flight at its first update.
            hero.HideVFX();
            hero.InvokeEvent("Fire");
            Frame.Step(0.01f);
            Assert.False(hero.spawned.Last().gameObject.activeSelf);
        }

        [Fact]
        public void LinearFlights_ThatDoNotFollow_SetOffForTheTarget_AndStopAtAnAbsoluteDistance()
        {
            using var scene = new TestScene();
            var hero = SpawnHero(scene);
            hero.EnterState("Shoot", -1).TargetList.Add(new PosRef(scene.Add("Target", new Vector3(0, 0, 10)).transform));
            var prefab = Effect<LinearTargetedPerformObject>(scene);
            // With FollowTarget off, the flight sets off toward the target and does not track it.
            prefab.FollowTarget = false;
            hero.Setting.GetPerform("Shoot").SettingObject.vfxSettings[0].prefab = prefab;
            hero.InvokeEvent("Fire");
            hero.InvokeEvent("Fire");
            var (free, bound) = ((TargetedPerformObject)hero.spawned[0], (TargetedPerformObject)hero.spawned[1]);
            // The second flight ends after 1 unit, whatever the target's distance.
            bound.SetAbsoluteDistance(1);
            var boundHitAt = Vector3.zero;
            bound.ActionOnHitTarget = _ => boundHitAt = bound.transform.position;

            // 20 units a second, in steps of 0.02 s.
            Frame.Step(0.02f, 3);
            // Three steps of 0.02 s at 20 units a second carry the free flight 1.2 units, while
            // the bound flight stopped and hit at 1.
            TestScene.Near(new Vector3(0, 0, 1.2f), free.transform.position);
            TestScene.Near(new Vector3(0, 0, 1), boundHitAt);
        }

        [Fact]
        public void FlightsOnOneTarget_HitTogether_AndEachSpawnsItsHitEffectsOnce()
        {
            using var scene = new TestScene();
            var hero = SpawnHero(scene);
            var vfx = hero.Setting.GetPerform("Shoot").SettingObject.vfxSettings[0];
            var prefab = Effect<LinearTargetedPerformObject>(scene);
            prefab.HitPerformGameObjects.Add(Effect<Spark>(scene).gameObject);
            (vfx.prefab, vfx.targetRelationType, vfx.oneTargetVfxCount) = (prefab, Relations.ManyToOne, 2);
            hero.EnterState("Shoot", -1).TargetList.Add(new PosRef(scene.Add("Target", new Vector3(0, 0, 10)).transform));
            hero.InvokeEvent("Fire");
            var hits = 0;
            foreach (TargetedPerformObject flight in hero.spawned) flight.ActionOnHitTarget = _ => hits++;
            // Reset after firing, so only sparks spawned on hit are counted.
            Spark.spawns = 0;

            // Six steps of 0.1 s at 20 units a second carry the flights 12 units, past the target
            // at 10.
            Frame.Step(0.1f, 6);
            // The pair runs one hit action, and each flight leaves one hit effect.
            Assert.Equal((1, 2), (hits, Spark.spawns));
        }

        [Fact]
        public void CircularSpawnOffsets_LieAcrossTheirNormal()
        {
            using var scene = new TestScene();
            var hero = SpawnHero(scene);
            var vfx = hero.Setting.GetPerform("Shoot").SettingObject.vfxSettings[0];
            (vfx.prefab, vfx.enableSpawnOffset, vfx.spawnOffsetType) = (Effect<Listener>(scene), true, OffsetTypes.Circular);
            // The normal is the x axis, so the ring stands upright and keeps x at 0.
            (vfx.spawnOffset, vfx.offsetRange) = (new Vector3(1, 0, 0), 2);
            hero.EnterState("Shoot", -1);
            // Ten spawns, each of which must keep x within 0.001 of 0.
            for (var i = 0; i < 10; i++) hero.InvokeEvent("Fire");
            Assert.All(hero.spawned, e => Assert.True(Math.Abs(e.transform.position.x) < 1e-3f, $"{e.transform.position}"));
        }

        [Fact]
        public void SpawnedEffects_GroupTheTargets_PreferAsNamed_AndStillSpawnWithNoTarget()
        {
            using var scene = new TestScene();
            var hero = SpawnHero(scene);
            var vfx = hero.Setting.GetPerform("Shoot").SettingObject.vfxSettings[0];
            (vfx.prefab, vfx.targetRelationType, vfx.targetCount) = (Effect<LinearTargetedPerformObject>(scene), Relations.OneToMany, 4);
            var shoot = hero.EnterState("Shoot", -1);
            foreach (var z in new[] { 7, 4, 10, 5, 20, 21, 22, 23, 30 }) shoot.TargetList.Add(new PosRef(new Vector3(0, 0, z)));

            // Nine targets in groups of four: the last effect takes the one left.
            foreach (var (prefer, z) in new[] { (Prefers.First, 7), (Prefers.Last, 5), (Prefers.Closest, 4), (Prefers.Farthest, 10) })
            {
                vfx.targetPrefer = prefer;
                hero.spawned.Clear();
                hero.InvokeEvent("Fire");
                Frame.Step(0.01f);
                Assert.Equal(new[] { 4, 4, 1 }, hero.spawned.Select(f => ((TargetedPerformObject)f).PosRefs.Count));
                // The preference picks within the first group, 7, 4, 10 and 5: First gives 7, Last
                // 5, Closest 4 and Farthest 10.
                Assert.Equal(z, ((TargetedPerformObject)hero.spawned[0]).TargetPosition.z);
            }

            // ManyToMany waves 0.25 s apart, in frames of 0.125 s: the first in the first frame.
            (vfx.targetRelationType, vfx.spawnInterval) = (Relations.ManyToMany, 0.25f);
            hero.spawned.Clear();
            hero.InvokeEvent("Fire");
            // The counts read after each step grow by 4, 4 and 1, at 0, 0.25 and 0.5 s.
            Assert.Equal(new[] { 4, 4, 8, 8, 9 }, Enumerable.Range(0, 5).Select(_ => { Frame.Step(0.125f); return hero.spawned.Count; }));
            // Reset so that the no-target loop spawns at once.
            vfx.spawnInterval = 0;

            // With the target list empty, each relation type still spawns exactly one effect.
            shoot.TargetList.Clear();
            foreach (var relation in Enum.GetValues<Relations>())
            {
                vfx.targetRelationType = relation;
                hero.spawned.Clear();
                hero.InvokeEvent("Fire");
                Assert.Single(hero.spawned);
            }

            // An index past the last clip reads the last clip; an entry with no clip adds nothing.
            Assert.Equal(1, hero.GetActionLength("Atk", 5));
            // Index 5 now reads the new last entry, which has no clip and gives 0, while the
            // default index still reads 1.
            hero.Setting.GetPerform("Atk").SettingObject.animSettings.Add(new PerformAnimSettingObject());
            Assert.Equal((1f, 0f), (hero.GetActionLength("Atk"), hero.GetActionLength("Atk", 5)));
        }
    }
}
