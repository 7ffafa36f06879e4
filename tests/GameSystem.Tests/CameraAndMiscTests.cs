/*
 * Builds small scenes of colliders, cameras and transforms, sets the static Input state, steps
 * frames, and checks where the camera and the look-at components have moved or turned. Positions
 * and angles are compared with TestScene.Near. The particle test reads the multipliers on the
 * particle system's main module. Any Input set here is cleared before the test ends, because the
 * other tests of the Global collection share that static state.
 */
using UnityEngine;
using Utility;
using Utility.GameSystem.CameraSystem;
using Utility.GameSystem.Miscellaneous;
using Xunit;
using static GameSystem.Tests.TestScene;

namespace GameSystem.Tests
{
    [Collection("Global")]
    public class CameraAndMiscTests
    {
        [Fact]
        public void CameraControl_OrbitsWithFMovesInItsBoxAndPitchesByWheel()
        {
            using var scene = new TestScene();
            // The 1-unit-thick box centred at y -0.5 has its top at y 0, which is the ground plane
            // the camera's ray hits.
            scene.Add("Ground", new Vector3(0, -0.5f, 0)).AddComponent<BoxCollider>().size = new Vector3(100, 1, 100);
            var camera = scene.Add("Camera", new Vector3(0, 10, -10)).AddComponent<Camera>().transform;
            // Pitched 45 degrees down from (0, 10, -10), the forward ray meets the ground at the
            // origin.
            camera.rotation = Quaternion.Euler(45, 0, 0);
            camera.gameObject.AddComponent<CameraControl>();

            // F turns the camera by 45 degrees round the ground point its forward ray hits, (0, 0, 0),
            // and the pitch easing of the next frames keeps that yaw.
            Input.SetKey(KeyCode.F, true);
            Frame.Step(0.05f);
            Input.SetKey(KeyCode.F, false);
            Frame.Step(0.05f, 4);
            // After the 45 degree yaw about that point, the offset of 10 becomes 10 sin 45 = 7.071
            // on each of x and z.
            Near(new Vector3(-7.071f, 10, -7.071f), camera.position);
            Near(new Vector3(45, 45, 0), camera.localEulerAngles);

            // Strafe, backward and Q are held together for five 0.1 s frames, then released so no
            // input carries into later frames or tests.
            Input.SetAxis("Horizontal", 1);
            Input.SetAxis("Vertical", -1);
            Input.SetKey(KeyCode.Q, true);
            Frame.Step(0.1f, 5);
            Input.SetAxis("Horizontal", 0);
            Input.SetAxis("Vertical", 0);
            Input.SetKey(KeyCode.Q, false);
            Near(new Vector3(20, 20, -20), camera.position);

            // Each wheel delta is large, and one 0.1 s frame takes the pitch to the asserted end:
            // 90 for -10 and 0 for +20. The comparison is to one decimal place.
            foreach (var (wheel, pitch) in new[] { (-10f, 90f), (20f, 0f) })
            {
                Input.mouseScrollDelta = new Vector2(0, wheel);
                Frame.Step(0.1f);
                Assert.Equal(pitch, camera.localEulerAngles.x, 1);
            }

            // Clearing the wheel delta keeps the shared static Input from scrolling in later
            // tests.
            Input.mouseScrollDelta = default;
        }

        [Fact]
        public void LookAtComponents_TurnTheirObjectsToTargetsAndCameras()
        {
            using var scene = new TestScene();
            // Only this camera carries the MainCamera tag, so the LookAtCamera components turn
            // toward it at (5, 0, 0).
            scene.Add("Main", new Vector3(5, 0, 0)).AddComponent<Camera>().tag = "MainCamera";
            scene.Add("Side", new Vector3(0, -5, 0)).AddComponent<Camera>();
            var target = scene.Add("Target", new Vector3(3, 0, 5)).transform;
            // The expected directions below take objects added without a position to be at the
            // origin.
            var lookAt = scene.Add("LookAt").AddComponent<Transform_LookAtTarget>();
            var around = scene.Add("Around").AddComponent<Transform_LookAtTargetAroundAxis>();
            lookAt.target = around.target = target;
            var atCamera = scene.Add("AtCamera").AddComponent<Transform_LookAtCamera>();
            var aroundCamera = scene.Add("AroundCamera").AddComponent<Transform_LookAtCameraAroundAxis>();
            var special = scene.Add("Special").AddComponent<Transform_LookAtCameraSpecial>();
            special.searchKey = "Side";

            Frame.Step(0.1f);

            // From the origin, forward points straight along (3, 0, 5).
            Near(new Vector3(3, 0, 5).normalized, lookAt.transform.forward);
            // Around their +Z axis, +Y turns to the side of the target or camera.
            Near(Vector3.forward, around.transform.forward);
            // The target's offset across that +Z axis is (3, 0), so up turns to +X.
            Near(Vector3.right, around.transform.up);
            Near(Vector3.right, atCamera.transform.forward);
            // The main camera at (5, 0, 0) lies along +X, which gives the plain component's
            // forward and the axis component's up.
            Near(Vector3.right, aroundCamera.transform.up);
            // The searchKey "Side" matches the name of the camera at (0, -5, 0), so up points down
            // toward it rather than to the main camera.
            Near(new Vector3(0, -1, 0), special.transform.up);
        }

        [Fact]
        public void LookAtCameraComponents_WithNoMainCameraKeepNoTarget()
        {
            using var scene = new TestScene();
            var atCamera = scene.Add("AtCamera").AddComponent<Transform_LookAtCamera>();
            var aroundCamera = scene.Add("AroundCamera").AddComponent<Transform_LookAtCameraAroundAxis>();

            Frame.Step(0.1f);

            // With no camera tagged MainCamera, both components leave target null even after a
            // frame.
            Assert.Null(atCamera.target);
            Assert.Null(aroundCamera.target);
        }

        [Fact]
        public void ParticleMainByScale_SetsMultipliersFromTheTargetsScale()
        {
            using var scene = new TestScene();
            var parent = scene.Add("Parent").transform;
            parent.localScale = new Vector3(2, 2, 2);
            var target = new GameObject("Target").transform;
            target.SetParent(parent);
            target.localScale = new Vector3(1, 3, 2);
            var gameObject = scene.Add("Particle");
            var particle = gameObject.AddComponent<ParticleSystem>();
            var byScale = gameObject.AddComponent<Particle_MainByScale>();
            byScale.var_type = Particle_MainByScale.VariableTypes.Area;
            byScale.var_axis = Axis3D.Y;
            byScale.var_target = target;
            byScale.startSpeed_enabled = byScale.gravityModifier_enabled = true;
            byScale.startSpeed_multiplier = 0.5f;
            byScale.gravityModifier_multiplier = 2;

            // The lossy scale (2, 6, 4) gives the area across Y, 2 * 4.
            Frame.Step(0.1f);
            // The area across Y is 8, so start speed gets 0.5 * 8 = 4 and gravity gets 2 * 8 = 16.
            Assert.Equal((4f, 16f), (particle.main.startSpeedMultiplier, particle.main.gravityModifierMultiplier));
            // ResetMultiplier puts both main module multipliers back to 1 at once, without
            // stepping a frame.
            byScale.ResetMultiplier();
            Assert.Equal((1f, 1f), (particle.main.startSpeedMultiplier, particle.main.gravityModifierMultiplier));
        }
    }
}
