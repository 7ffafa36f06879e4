#if UNITY_2020_1_OR_NEWER
using UnityEngine;

namespace Utility.GameSystem.Miscellaneous
{
    public class Particle_MainByScale : ParticleScript
    {
        private const string Info = "基于目标物体的scale改变粒子的main模块\n"
                                    + "脚本应与粒子系统放在一起\n"
                                    + "关闭功能时需要手动重置系数";

        [Help(Info)]
        [Title("变量")]
        [NewLabel("类型")]
        public VariableTypes var_type;

        [NewLabel("轴")]
        [HideIf("var_type", VariableTypes.Volume)]
        public Axis3D var_axis;

        [NewLabel("缩放数据来源")]
        public Transform var_target;

        [NewLabel("使用本地缩放")]
        public bool var_useLocalScale;

        [Space]
        [NewLabel("当前变量")]
        [SerializeField]
        [Disable]
        private float var_curValue;

        private float GetVar()
        {
            Transform t = var_target ? var_target : transform;
            Vector3 s = var_useLocalScale ? t.localScale : t.lossyScale;
            switch (var_type)
            {
                case VariableTypes.Axis:
                    switch (var_axis)
                    {
                        case Axis3D.X: return s.x;
                        case Axis3D.Y: return s.y;
                        case Axis3D.Z: return s.z;
                    }

                    break;
                case VariableTypes.Area:
                    switch (var_axis)
                    {
                        case Axis3D.X: return s.y * s.z;
                        case Axis3D.Y: return s.x * s.z;
                        case Axis3D.Z: return s.x * s.y;
                    }

                    break;
                case VariableTypes.Volume: return s.x * s.y * s.z;
            }

            return 0;
        }

        public enum VariableTypes
        {
            [InspectorName("轴")] Axis,
            [InspectorName("面积")] Area,
            [InspectorName("体积")] Volume,
        }

        [Title("StartSpeed")]
        [NewLabel("启用")]
        public bool startSpeed_enabled;

        [NewLabel("系数")]
        [ShowIf(nameof(startSpeed_enabled), true)]
        public float startSpeed_multiplier = 1;

        [Title("StartSpeed")]
        [NewLabel("启用")]
        public bool gravityModifier_enabled;

        [NewLabel("系数")]
        [ShowIf(nameof(gravityModifier_enabled), true)]
        public float gravityModifier_multiplier = 1;


        [Title("工具")]
        [EditorButton(nameof(ResetMultiplier), "重置系数", ButtonActivityType.OnPlayMode)]
        [SerializeField]
        [Hide]
        private int m_btn;

        public void ResetMultiplier()
        {
            if (!Particle) return;
            ParticleSystem.MainModule main = Particle.main;
            main.startSpeedMultiplier = 1;
            main.gravityModifierMultiplier = 1;
        }


        private void Update()
        {
            if (Particle)
            {
                Apply(Particle);
            }
        }

        private void Apply(ParticleSystem particle)
        {
            var_curValue = GetVar();
            ParticleSystem.MainModule main = particle.main;

            if (startSpeed_enabled)
            {
                float val = startSpeed_multiplier * var_curValue;
                main.startSpeedMultiplier = val;
            }

            if (gravityModifier_enabled)
            {
                float val = gravityModifier_multiplier * var_curValue;
                main.gravityModifierMultiplier = val;
            }
        }
    }
}
#endif
