/*
 * Moves a camera with keyboard input, keeps it inside a box, orbits it on a key press and tilts
 * its pitch with the scroll wheel. Update runs movement, orbit and pitch in that order each frame;
 * movement eases toward a target a fixed distance ahead and is then clamped to the three ranges.
 */
using UnityEngine;

namespace Utility.GameSystem.CameraSystem
{
    public class CameraControl : MonoBehaviour
    {
        new private Camera camera;
        public float moveSpeed = 15f;
        public float interMoveSpeed = 15f;
        /// <summary>
        /// Each range holds the minimum in x and the maximum in y for one axis.
        /// </summary>
        public Vector2 xRange = new Vector2(-20, 20);
        public Vector2 yRange = new Vector2(-20, 20);
        public Vector2 zRange = new Vector2(-20, 20);
        public float rotateAngle = 45;
        public float interDepSpeed = 10;
        public float depAngleUnit = 10;
        public MoveMode mode = MoveMode.World;

        public enum MoveMode
        {
            Self,
            World,
        }

        void Awake()
        {
            camera = GetComponent<Camera>();
        }

        void Update()
        {
            Move();
            RotateCamera();
            DealDepressionAngle();
        }

        private void RotateCamera()
        {
            if (Input.GetKeyDown(KeyCode.F))
            {
                if (Physics.Raycast(camera.transform.position, camera.transform.forward, out var hit))
                {
                    // Orbits 45 degrees by default around the point the view ray hits; if the ray
                    // hits nothing the key does nothing.
                    camera.transform.RotateAround(hit.point, Vector3.up, rotateAngle);
                }
            }
        }

        Vector3 RecSignal()
        {
            float GetYAsix()
            {
                // Q moves up and E down; with both held, E wins.
                int ret = 0;
                if (Input.GetKey(KeyCode.Q))
                {
                    ret = 1;
                }
                if (Input.GetKey(KeyCode.E))
                {
                    ret = -1;
                }
                return ret;
            }

            float x = Input.GetAxisRaw("Horizontal");
            float z = Input.GetAxisRaw("Vertical");
            float y = GetYAsix();

            var vecX = Vector3.zero;
            var vecZ = Vector3.zero;
            var vecY = Vector3.zero;

            switch (mode)
            {
                case MoveMode.Self:
                    vecX = x * camera.transform.right;
                    // Forward is flattened to the ground plane so Self mode moves horizontally
                    // whatever the pitch.
                    vecZ = z * new Vector3(camera.transform.forward.x, 0, camera.transform.forward.z);
                    vecY = y * Vector3.up;
                    break;
                case MoveMode.World:
                    vecX = x * Vector3.right;
                    vecZ = z * Vector3.forward;
                    vecY = y * Vector3.up;
                    break;
            }

            // Normalizing keeps diagonal and combined input as fast as a single key.
            return (vecX + vecZ + vecY).normalized;
        }

        private void Move()
        {
            var velocity = RecSignal();
            Vector3 targetPos = camera.transform.position + (velocity * moveSpeed);
            // The target lies moveSpeed units ahead; with deltaTime 0.016 and interMoveSpeed 15
            // the camera covers 24% of that gap this frame.
            camera.transform.position = Vector3.Lerp(camera.transform.position, targetPos, Time.deltaTime * interMoveSpeed);

            DealBorder();
        }

        void DealBorder()
        {
            // 处理边界
            var Position = camera.transform.position;
            float x = Mathf.Clamp(Position.x, xRange.x, xRange.y);
            float y = Mathf.Clamp(Position.y, yRange.x, yRange.y);
            float z = Mathf.Clamp(Position.z, zRange.x, zRange.y);

            camera.transform.position = new Vector3(x, y, z);
        }

        private void DealDepressionAngle()
        {
            // Maps 0..360 into -180..180: 350 gives 170, then -10; 30 gives -150, then 30. This
            // lets the clamp to 0..90 treat a slight upward tilt as negative.
            float CheckAngle(float value)
            {
                var angle = value - 180;
                if (angle > 0)
                {
                    return angle - 180;
                }
                return angle + 180;
            }

            var eulerAngles = camera.transform.localEulerAngles;

            // Scrolling up gives a negative delta and so lowers the pitch by depAngleUnit per
            // notch, toward level.
            var dele = Input.mouseScrollDelta * -1;

            eulerAngles += new Vector3(depAngleUnit, 0, 0) * dele.y;
            // Roll is reset to zero; the yaw, such as from the F orbit, is kept.
            eulerAngles = new Vector3(Mathf.Clamp(CheckAngle(eulerAngles.x), 0, 90), eulerAngles.y, 0);
            // 处理俯角
            camera.transform.localEulerAngles = Vector3.Slerp(camera.transform.localEulerAngles, eulerAngles, Time.deltaTime * interDepSpeed);
        }

        void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.green;
            GizmosEX.DrawWireCube(xRange, yRange, zRange);
        }
    }
}
