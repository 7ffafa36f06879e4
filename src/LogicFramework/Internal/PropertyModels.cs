/*
 * Keeps a string-keyed registry of property models and defines the built-in ones. Each model is a
 * setup function that builds a tree of named components on a PropertyModel.Context. A setup
 * function first sets the result component with a combiner delegate, which reads other components
 * by name through LogicQueryOperation.GetComponentData. It then declares those components, each
 * with the data combiner that merges its contributions and an optional default value. Shared
 * helpers add optional Override, Enabled and Min/Max branches driven by flags in
 * context.modelParam, so one setup function yields different trees for different parameter sets.
 * The static constructor registers the built-ins before any lookup, and later registrations under
 * the same key replace them.
 */
using System;
using System.Collections.Generic;

namespace Utility.GameSystem.LogicFramework.Internal
{
    public static class PropertyModels
    {
        /// <summary>
        /// Keyed by PropertyModel.Key with the default string comparer, so keys are matched
        /// ordinally and case-sensitively.
        /// </summary>
        private static readonly Dictionary<string, PropertyModel> modelsDict;


        /// <summary>
        /// Simplest result getter: the result is the merged Base component, returned unchanged.
        /// </summary>
        private static DataStruct.Data GetResult_Base(LogicQueryOperation query) => query.GetComponentData("Base");

        /// <summary>
        /// Wraps a getter so that an Override value, when present, short-circuits it; the inner
        /// getter runs only when no override has a value.
        /// </summary>
        private static ComponentCombiner Combiner_Override(ComponentCombiner resultGetter) => new ComponentCombiner(query =>
        {
            var overrideValue = query.GetComponentData("Override");
            if (overrideValue.HasValue) return overrideValue;
            return resultGetter(query);
        });

        /// <summary>
        /// Wraps a getter so that an explicit false in Enabled yields Data.Null. AsBool(true) makes
        /// a missing Enabled value count as enabled, so a property without enable data still
        /// produces a result.
        /// </summary>
        private static ComponentCombiner Combiner_CanDisable(ComponentCombiner resultGetter) => new ComponentCombiner(query =>
        {
            var args = query.GetComponentData("Enabled");
            if (!args.AsBool(true)) return DataStruct.Data.Null;
            return resultGetter(query);
        });


        /// <summary>
        /// Runs before the first use of any member, so GetPropertyModel already sees the built-in
        /// models.
        /// </summary>
        static PropertyModels()
        {
            modelsDict = new Dictionary<string, PropertyModel>();
            AddBuiltinModels();
        }


        private static ComponentCombiner GetResultCombiner_Simple(PropertyModel.Context context)
        {
            ComponentCombiner result;
            // Override is wrapped first and disable outermost, giving CanDisable(Override(Base)),
            // so a disabled property returns Null even when an override is set.
            if (context.modelParam.canOverride) result = Combiner_Override(GetResult_Base);
            else result = GetResult_Base;
            if (context.modelParam.canDisable) result = Combiner_CanDisable(result);
            return result;
        }

        /// <summary>
        /// Applies the same disable check as Combiner_CanDisable, but returns the getter unchanged
        /// when canDisable is off. It serves the number models whose result formula is not the
        /// plain Base/Override one.
        /// </summary>
        private static ComponentCombiner GetCombiner_CanDisable(PropertyModel.Context context, ComponentCombiner resultGetter)
        {
            if (!context.modelParam.canDisable) return resultGetter;
            return new ComponentCombiner(query =>
            {
                var args = query.GetComponentData("Enabled");
                if (!args.AsBool(true)) return DataStruct.Data.Null;
                return resultGetter(query);
            });
        }

        /// <summary>
        /// Chooses how several override contributions merge: incremental keeps the largest,
        /// otherwise the smallest. For example, overrides 3 and 7 give 7 when incremental and 3
        /// otherwise.
        /// </summary>
        private static DataStruct.DataCombiner GetCombiner_NumberOverride(bool incremental)
        {
            if (incremental) return DataStruct.DataCombinerCenter.Get("TakeMax");
            else return DataStruct.DataCombinerCenter.Get("TakeMin");
        }

        /// <summary>
        /// With Or any true contribution wins; with And any false contribution wins.
        /// </summary>
        private static DataStruct.DataCombiner GetCombiner_BoolOverride(bool preferTrue)
        {
            if (preferTrue) return DataStruct.DataCombinerCenter.Get("Or");
            else return DataStruct.DataCombinerCenter.Get("And");
        }

        private static DataStruct.DataCombiner GetCombiner_NumberOverride(PropertyModel.Context context) 
            => GetCombiner_NumberOverride(context.modelParam.incremental);

        private static DataStruct.DataCombiner GetCombiner_BoolOverride(PropertyModel.Context context) 
            => GetCombiner_BoolOverride(context.modelParam.preferTrue);

        /// <summary>
        /// Adds Override only when canOverride is set and attaches it under the result component,
        /// so it must run after SetResultComponent. Without a combiner argument it uses the
        /// registry's "Override" combiner.
        /// </summary>
        private static void AddSubComponents_Override(this PropertyModel.Context context, DataStruct.DataCombiner overrideCombiner = null)
        {
            if (context.modelParam.canOverride)
                context.GetResultComponent().AddSubComponents(
                    context.AddComponent("Override", overrideCombiner ?? DataStruct.DataCombinerCenter.Get("Override")));
        }

        private static void AddSubComponents_Enable(this PropertyModel.Context context)
        {
            if (context.modelParam.canDisable)
            {
                // Enabled has its own Base and Override sub-components, addressed by the compound
                // names LogicUtility builds.
                string compBase = LogicUtility.Concat_Component_Component("Enabled", "Base");
                string compOverride = LogicUtility.Concat_Component_Component("Enabled", "Override");
                bool defaultVal = context.modelParam.enableByDefault;
                // When enabled by default the parts merge with And, so any false contribution
                // disables the property. Otherwise they merge with Or, so any true contribution
                // enables it.
                string combiner = defaultVal ? "And" : "Or";
                // Only Enabled.Base receives enableByDefault as its default value, so with no
                // contributions the property falls back to that setting.
                context.GetResultComponent().AddSubComponents(
                    context.AddComponent("Enabled", query => 
                    {
                        // An Enabled.Override value replaces the merged Enabled.Base value
                        // entirely.
                        var compOver = query.GetComponentData(compOverride);
                        if (compOver.HasValue) return compOver;
                        return query.GetComponentData(compBase);
                    }, DataStruct.Data.Types.Bool).AddSubComponents(
                        context.AddDerivedComponent("Enabled", "Base", combiner, defaultVal),
                        context.AddDerivedComponent("Enabled", "Override", combiner)));
            }
        }

        /// <summary>
        /// Adds Min and Max bound branches plus an Overflow component. It fetches ResultOverride
        /// and ResultRaw through context.GetComponent, so those components must already exist, as
        /// they do in PropertyModel_Number_Complex.
        /// </summary>
        private static void AddSubComponents_MinMax(this PropertyModel.Context context)
        {
            // Each bound has Base (summed), Multiplier (multiplied), Override (TakeMax/TakeMin by
            // incremental) and Enabled sub-components, and the bound is attached under the result
            // component.
            void Add(string component, bool enableByDefault)
            {
                string compBase = LogicUtility.Concat_Component_Component(component, "Base");
                string compMulti = LogicUtility.Concat_Component_Component(component, "Multiplier");
                string compOverride = LogicUtility.Concat_Component_Component(component, "Override");
                string compEnable = LogicUtility.Concat_Component_Component(component, "Enabled");
                DataStruct.DataCombiner overrideCombiner = GetCombiner_NumberOverride(context);
                // Passing !enableByDefault gives And for a bound that is on by default, so any
                // false turns it off. A bound that is off by default gets Or, so any true turns it
                // on.
                DataStruct.DataCombiner enableCombiner = GetCombiner_BoolOverride(!enableByDefault);
                context.GetResultComponent().AddSubComponents(
                    context.AddComponent(component, query =>
                    {
                        // Unlike the property-level check, AsBool(false) here treats a missing
                        // value as disabled. The Enabled sub-component is still given
                        // enableByDefault as its default.
                        var _enabled = query.GetComponentData(compEnable).AsBool(false);
                        if (!_enabled) return DataStruct.Data.Null;
                        var compOver = query.GetComponentData(compOverride);
                        if (compOver.HasValue) return compOver;
                        var compBa = query.GetComponentData(compBase);
                        var compMu = query.GetComponentData(compMulti);
                        // Multiplier scales Base only when present. For example, Base 80 and
                        // Multiplier 1.25 give a bound of 100, while an Override value skips both.
                        if (compMu.HasValue) return compBa * compMu;
                        else return compBa;
                    }).AddSubComponents(
                        context.AddDerivedComponent(component, "Base", "Add"),
                        context.AddDerivedComponent(component, "Multiplier", "Multiply"),
                        context.AddDerivedComponent(component, "Override", overrideCombiner),
                        context.AddDerivedComponent(component, "Enabled", enableCombiner, enableByDefault, DataStruct.Data.Types.Bool)));
            }
            Add("Min", context.modelParam.enableMinByDefault);
            Add("Max", context.modelParam.enableMaxByDefault);

            // Overflow is registered but not attached under the result component. It depends on
            // the pre-clamp value and both bounds.
            void AddOverflow()
            {
                context.AddComponent("Overflow", GetOverflow)
                    .AddSubComponents(
                    context.GetComponent("ResultOverride"),
                    context.GetComponent("ResultRaw"),
                    context.GetComponent("Min"),
                    context.GetComponent("Max"));
            }
            // Returns the signed distance past a violated bound. With Max 100, a value of 120
            // gives 20; with Min 10, a value of 5 gives -5. A value in range, or no value at all,
            // gives 0. ResultOverride takes precedence over ResultRaw, and Min is checked first.
            DataStruct.Data GetOverflow(LogicQueryOperation query)
            {
                DataStruct.Data value = query.GetComponentData("ResultOverride");
                if (!value.HasValue) value = query.GetComponentData("ResultRaw");
                var min = query.GetComponentData("Min");
                var max = query.GetComponentData("Max");
                if (value.HasValue)
                {
                    if (min.HasValue && value < min) return value - min;
                    if (max.HasValue && value > max) return value - max;
                }
                return 0;
            }
            AddOverflow();
        }


        /// <summary>
        /// Registers the ten built-in models; these names are the keys GetPropertyModel expects.
        /// </summary>
        private static void AddBuiltinModels()
        {
            AddPropertyModel("Number",          PropertyModel_Number);
            AddPropertyModel("Number_Extreme",  PropertyModel_Number_Extreme);
            AddPropertyModel("Number_Standard", PropertyModel_Number_Standard);
            AddPropertyModel("Number_Complex",  PropertyModel_Number_Complex);
            AddPropertyModel("Enum",            PropertyModel_Enum);
            AddPropertyModel("EnumFlag",        PropertyModel_EnumFlag);
            AddPropertyModel("Bool",            PropertyModel_Bool);
            AddPropertyModel("Text",            PropertyModel_Text);
            AddPropertyModel("Guid",            PropertyModel_Guid);
            AddPropertyModel("GuidGroup",       PropertyModel_GuidGroup);
        }


        public static void AddPropertyModel(PropertyModel model)
        {
            // Uses indexer assignment, so a model with an existing key replaces the earlier one,
            // built-ins included.
            modelsDict[model.Key] = model;
        }

        /// <summary>
        /// Builds the model from a name and setup function, registers it, and returns it for
        /// further use.
        /// </summary>
        public static PropertyModel AddPropertyModel(string name, Action<PropertyModel.Context> setupFunc)
        {
            var result = new PropertyModel(name, setupFunc);
            AddPropertyModel(result);
            return result;
        }

        public static PropertyModel GetPropertyModel(string key) => modelsDict.TryGetValue(key, false);


        internal static void PropertyModel_Number(PropertyModel.Context context)
        {
            PropertyModelParam modelParam = context.modelParam;
            // additive decides whether Base contributions are summed or multiplied. For example,
            // contributions 2 and 3 give 5 with Add and 6 with Multiply.
            string baseCombiner = modelParam.additive ? "Add" : "Multiply";
            // The result is Base, optionally wrapped by Override and Enabled, then constrained by
            // the model's range and rounding type.
            context.SetResultComponent(DataStruct.Data.Types.Number, GetResultCombiner_Simple(context))
                .AddSubComponents(
                    context.AddComponent("Base", baseCombiner, context.BaseVal))
                .SetRange(modelParam.min, modelParam.max)
                .SetRoundType(modelParam.roundType);
            // Both helpers attach to the result component, so they must follow SetResultComponent.
            AddSubComponents_Override(context, GetCombiner_NumberOverride(context));
            AddSubComponents_Enable(context);
        }

        internal static void PropertyModel_Number_Extreme(PropertyModel.Context context)
        {
            PropertyModelParam modelParam = context.modelParam;
            // Base contributions merge with the same TakeMax/TakeMin rule as overrides, so the
            // base is the extreme contribution rather than a sum or product.
            DataStruct.DataCombiner combiner = GetCombiner_NumberOverride(context);
            context.SetResultComponent(DataStruct.Data.Types.Number, GetResultCombiner_Simple(context))
                .AddSubComponents(
                    context.AddComponent("Base", combiner, context.BaseVal))
                .SetRange(modelParam.min, modelParam.max)
                .SetRoundType(modelParam.roundType);
            AddSubComponents_Override(context, combiner);
            AddSubComponents_Enable(context);
        }

        internal static void PropertyModel_Number_Standard(PropertyModel.Context context)
        {
            PropertyModelParam modelParam = context.modelParam;
            // Override is declared unconditionally below, so it takes effect whatever canOverride
            // says; only the disable wrapper depends on modelParam.
            context.SetResultComponent(DataStruct.Data.Types.Number,
                GetCombiner_CanDisable(context, query =>
                {
                    DataStruct.Data rr = query.GetComponentData("Override");
                    if (rr.HasValue) return rr;
                    double baseValue = query.GetComponentData("Base").AsDouble(0);
                    double extraAdded = query.GetComponentData("ExtraAdded").AsDouble(0);
                    double extraRatio = query.GetComponentData("ExtraRatio").AsDouble(0);
                    double multiply = query.GetComponentData("Multiplier").AsDouble(1);
                    // Missing parts default to 0, or to 1 for Multiplier. Example: Base 10,
                    // ExtraAdded 5, ExtraRatio 0.2 and Multiplier 1.5 give (10 + 5 + 10 * 0.2) *
                    // 1.5 = 25.5.
                    return (baseValue + extraAdded + baseValue * extraRatio) * multiply;
                }))
                .AddSubComponents(
                    context.AddComponent("Base", "Add", context.BaseVal),
                    context.AddComponent("ExtraAdded", "Add"),
                    context.AddComponent("ExtraRatio", "Add"),
                    context.AddComponent("Multiplier", "Multiply"),
                    context.AddComponent("Override", GetCombiner_NumberOverride(context)))
                .SetRange(modelParam.min, modelParam.max)
                .SetRoundType(modelParam.roundType);
            AddSubComponents_Enable(context);
        }

        internal static void PropertyModel_Number_Complex(PropertyModel.Context context)
        {
            PropertyModelParam modelParam = context.modelParam;
            // One combiner instance is shared by all four override points, so every override level
            // follows the same incremental rule.
            DataStruct.DataCombiner overrideCombiner = GetCombiner_NumberOverride(context);

            // The result is ResultOverride if present; otherwise it is ResultRaw clamped to the
            // Min and Max components that AddSubComponents_MinMax adds.
            context.SetResultComponent(DataStruct.Data.Types.Number,
                GetCombiner_CanDisable(context, query =>
                {
                    DataStruct.Data rr = query.GetComponentData("ResultOverride");
                    if (rr.HasValue) return rr;
                    return Utility.DataStruct.Data.Clamp(query.GetComponentData("ResultRaw"), 
                        query.GetComponentData("Min"), query.GetComponentData("Max"));
                }))
                .AddSubComponents(
                context.AddComponent("ResultRaw", query =>
                {
                    DataStruct.Data rr = query.GetComponentData("Override");
                    if (rr.HasValue) return rr;
                    double baseResult = query.GetComponentData("BaseResult").AsDouble(0);
                    double extraResult = query.GetComponentData("ExtraResult").AsDouble(0);
                    double multiply = query.GetComponentData("Multiplier").AsDouble(1);
                    double added = query.GetComponentData("Added").AsDouble(0);
                    // Example: Base 10 with BaseMultiplier 2 gives BaseResult 20, and ExtraRatio
                    // 0.5 with ExtraAdded 4 gives ExtraResult 14. Multiplier 1.5 and Added 3 then
                    // give (20 + 14) * 1.5 + 3 = 54. An enabled Max of 50 clamps this to 50, with
                    // an Overflow of 4.
                    return (baseResult + extraResult) * multiply + added;
                })
                .AddSubComponents(
                context.AddComponent("ExtraResult", query =>
                {
                    DataStruct.Data rr = query.GetComponentData("ExtraOverride");
                    if (rr.HasValue) return rr;
                    double baseResult = query.GetComponentData("BaseResult").AsDouble(0);
                    double extraRatio = query.GetComponentData("ExtraRatio").AsDouble(0);
                    double extraAdded = query.GetComponentData("ExtraAdded").AsDouble(0);
                    double extraAddedMulti = query.GetComponentData("ExtraAddedMultiplier").AsDouble(1);
                    double extraMulti = query.GetComponentData("ExtraMultiplier").AsDouble(1);
                    // ExtraRatio scales BaseResult rather than Base, so base multipliers also
                    // enlarge the ratio bonus.
                    return (baseResult * extraRatio + extraAdded * extraAddedMulti) * extraMulti;
                })
                .AddSubComponents(
                    context.AddComponent("ExtraAdded", "Add"),
                    context.AddComponent("ExtraAddedMultiplier", "Multiply"),
                    context.AddComponent("ExtraRatio", "Add"),
                    context.AddComponent("ExtraMultiplier", "Multiply"),
                    context.AddComponent("ExtraOverride", overrideCombiner),
                    context.AddComponent("BaseResult", query =>
                    {
                        // BaseOverride replaces only the base branch; the extra terms and outer
                        // multipliers still apply on top of it.
                        DataStruct.Data cc = query.GetComponentData("BaseOverride");
                        if (cc.HasValue) return cc;
                        double baseValue = query.GetComponentData("Base").AsDouble(0);
                        double baseMultiply = query.GetComponentData("BaseMultiplier").AsDouble(1);
                        return baseValue * baseMultiply;
                    })
                .AddSubComponents(
                    context.AddComponent("Base", "Add", context.BaseVal),
                    context.AddComponent("BaseMultiplier", "Multiply"),
                    context.AddComponent("BaseOverride", overrideCombiner))),
                context.AddComponent("Multiplier", "Multiply"),
                context.AddComponent("Added", "Add"),
                context.AddComponent("Override", overrideCombiner)),
                context.AddComponent("ResultOverride", overrideCombiner))
                .SetRange(modelParam.min, modelParam.max)
                .SetRoundType(modelParam.roundType);
            // Must follow the result setup, because it fetches ResultOverride and ResultRaw and
            // attaches the bounds to the result component.
            AddSubComponents_MinMax(context);
            AddSubComponents_Enable(context);
        }

        internal static void PropertyModel_Enum(PropertyModel.Context context)
        {
            // Base contributions use the same registry "Override" combiner that
            // AddSubComponents_Override falls back to. The Text, Guid and GuidGroup models share
            // this shape and differ only in result type.
            context.SetResultComponent(DataStruct.Data.Types.Enum, GetResultCombiner_Simple(context))
                .AddSubComponents(
                    context.AddComponent("Base", "Override", context.BaseVal));
            AddSubComponents_Override(context);
            AddSubComponents_Enable(context);
        }

        internal static void PropertyModel_EnumFlag(PropertyModel.Context context)
        {
            // Both Base and Override merge with Or, so flag contributions combine bit by bit; an
            // Override value still replaces the merged Base.
            context.SetResultComponent(DataStruct.Data.Types.Enum, GetResultCombiner_Simple(context))
                .AddSubComponents(
                    context.AddComponent("Base", "Or", context.BaseVal));
            AddSubComponents_Override(context, DataStruct.DataCombinerCenter.Get("Or"));
            AddSubComponents_Enable(context);
        }

        internal static void PropertyModel_Bool(PropertyModel.Context context)
        {
            // preferTrue picks Or or And for both Base and Override contributions.
            DataStruct.DataCombiner baseCombiner = GetCombiner_BoolOverride(context);
            context.SetResultComponent(DataStruct.Data.Types.Bool, GetResultCombiner_Simple(context))
                .AddSubComponents(
                    context.AddComponent("Base", baseCombiner, context.BaseVal));
            AddSubComponents_Override(context, baseCombiner);
            AddSubComponents_Enable(context);
        }

        internal static void PropertyModel_Text(PropertyModel.Context context)
        {
            // Same shape as PropertyModel_Enum, with a Text result.
            context.SetResultComponent(DataStruct.Data.Types.Text, GetResultCombiner_Simple(context))
                .AddSubComponents(
                    context.AddComponent("Base", "Override", context.BaseVal));
            AddSubComponents_Override(context);
            AddSubComponents_Enable(context);
        }

        internal static void PropertyModel_Guid(PropertyModel.Context context)
        {
            // Same shape as PropertyModel_Enum, with a Guid result.
            context.SetResultComponent(DataStruct.Data.Types.Guid, GetResultCombiner_Simple(context))
                .AddSubComponents(
                    context.AddComponent("Base", "Override", context.BaseVal));
            AddSubComponents_Override(context);
            AddSubComponents_Enable(context);
        }

        internal static void PropertyModel_GuidGroup(PropertyModel.Context context)
        {
            // Same shape as PropertyModel_Enum, with a GuidGroup result.
            context.SetResultComponent(DataStruct.Data.Types.GuidGroup, GetResultCombiner_Simple(context))
                .AddSubComponents(
                    context.AddComponent("Base", "Override", context.BaseVal));
            AddSubComponents_Override(context);
            AddSubComponents_Enable(context);
        }
    }
}
