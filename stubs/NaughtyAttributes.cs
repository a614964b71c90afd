// Small replacement for NaughtyAttributes: inspector marks only, with no editor behind them.
using System;
using UnityEngine;

namespace NaughtyAttributes
{
    public sealed class RequiredAttribute : Attribute { }
    public sealed class AllowNestingAttribute : Attribute { }
    public sealed class SceneAttribute : Attribute { }
    public sealed class LayerAttribute : Attribute { }
    public sealed class ShowIfAttribute : Attribute { public ShowIfAttribute(string condition) { } }
    public sealed class HideIfAttribute : Attribute { public HideIfAttribute(string condition) { } }

    public sealed class AnimatorParamAttribute : Attribute
    {
        public AnimatorParamAttribute(string animatorName, AnimatorControllerParameterType animatorParamType) { }
    }
}
