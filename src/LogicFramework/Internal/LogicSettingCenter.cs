/*
 * Builds a static registry of logic categories from types marked with LogicDefinitionAttribute,
 * and each category holds relations, properties, events and actions. It then answers lookups by
 * category key, by global key or by local key. LoadSettings moves State from NotLoaded through
 * Loading to Loaded. The category-map accessors throw unless State is Loading, so categories can
 * only be created or edited while loading runs. Loading works in stages: categories are created,
 * then their nested field-enum classes are parsed into settings, then keys and relation cycles are
 * checked, then backward, reachability and shortcut data is derived, and finally every setting is
 * indexed by its global key for the Get, Contains and ShowNames members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Collections.ObjectModel;
using UnityEngine;
using Utility.GameSystem.LogicFramework.Definition;

namespace Utility.GameSystem.LogicFramework.Internal
{
    public static class LogicSettingCenter
    {
        #region Constants

        /// <summary>
        /// Gates only the three DebugLog helpers; LogicCenterException is thrown whatever this
        /// value is.
        /// </summary>
        public static bool DebugMode { get; } = true;

        #endregion

        #region State

        /// <summary>
        /// State moves only forward, NotLoaded to Loading to Loaded, except that a failed load
        /// resets it to NotLoaded so LoadSettings can run again.
        /// </summary>
        public enum States
        {
            NotLoaded,
            Loading,
            Loaded
        }

        public static States State { get; private set; } = States.NotLoaded;

        /// <summary>
        /// Per-category data built in the first parse pass and read in the second, stored in
        /// DefinerDataDict under the category key.
        /// </summary>
        public struct DefinerData
        {
            /// <summary>
            /// Types whose nested enum classes feed the category: the definition type with its base
            /// types, then each included type with its bases, base types placed before derived
            /// ones.
            /// </summary>
            public List<Type>                     definerTypes;
            /// <summary>
            /// One instance per CustomDefinerAttribute found on any of definerTypes; each gets
            /// OnEnumsLoaded once the category's enum classes are parsed.
            /// </summary>
            public List<BaseCustomDefiner>        customDefiners;
        }

        public static Dictionary<string, DefinerData> DefinerDataDict { get; } = new Dictionary<string, DefinerData>();
        /// <summary>
        /// Seeded with each definition type's category key during loading; GetCategoryKey later
        /// adds entries for other types it resolves, including null results.
        /// </summary>
        private static readonly Dictionary<Type, string>  TypeCategoryKeys = new Dictionary<Type, string>();
        /// <summary>
        /// Working map of categories by key; every later stage reads from it, and
        /// LoadFromAllDefinerTypes flattens it into the four dictionaries below.
        /// </summary>
        private static readonly Dictionary<string, LogicCategorySettingObject>  CategorySettingObjects = new Dictionary<string, LogicCategorySettingObject>();
        /// <summary>
        /// Filled by LoadFromAllDefinerTypes with settings from every category, keyed by global
        /// key; Dictionary.Add throws if two categories produce the same key.
        /// </summary>
        private static readonly Dictionary<string, LogicRelationSetting>        RelationSettingDict    = new Dictionary<string, LogicRelationSetting>();
        private static readonly Dictionary<string, LogicPropertySetting>        PropertySettingDict    = new Dictionary<string, LogicPropertySetting>();
        private static readonly Dictionary<string, LogicEventSetting>           EventSettingDict       = new Dictionary<string, LogicEventSetting>();
        private static readonly Dictionary<string, LogicActionSetting>          ActionSettingDict      = new Dictionary<string, LogicActionSetting>();

        /// <summary>
        /// Exposes the key collection of the live category map, so it reflects additions made
        /// during loading.
        /// </summary>
        public static Dictionary<string, LogicCategorySettingObject>.KeyCollection CategoryKeys => CategorySettingObjects.Keys;

        /// <summary>
        /// The exception type LoadSettings catches to roll back a failed load; its message always
        /// carries logPrefix.
        /// </summary>
        class LogicCenterException : Exception
        {
            public LogicCenterException(string str) : base(logPrefix + str)
            {
            }
        }

        #endregion

        #region Logger

        private static string logPrefix = "[LogicCenter]";

        private static void DebugLogError(string str)
        {
            if (DebugMode) {
                Debug.LogError( logPrefix + str);
            }
        }

        private static void DebugLogWarning(string str)
        {
            if (DebugMode) {
                Debug.LogWarning(logPrefix + str);
            }
        }

        private static void DebugLogInfo(string str)
        {
            if (DebugMode) {
                Debug.Log(logPrefix + str);
            }
        }

        #endregion

        #region Load
        
        /// <summary>
        /// Does nothing unless State is NotLoaded, so repeated calls after a successful load, or
        /// calls while loading, have no effect.
        /// </summary>
        public static void LoadSettings()
        {
            try {
                if (State == States.NotLoaded) {
                    // Loading must be set first: the category accessors used during parsing call
                    // IsEditable(true) and would throw in any other state.
                    State = States.Loading;
                    LoadFromAllDefinerTypes();
                    State = States.Loaded;
                    DebugLogInfo("LogicSettingCenter loaded");
                }
            } catch (LogicCenterException) {
                // Rollback after a LogicCenterException clears the category map, definer data and
                // type keys before the exception is rethrown to the caller.
                State = States.NotLoaded;
                CategorySettingObjects.Clear();
                DefinerDataDict.Clear();
                TypeCategoryKeys.Clear();
                DebugLogError("Load logic settings failed");
                throw;
            }
        }

        /// <summary>
        /// True only while State is Loading; with throwException it throws LogicCenterException
        /// instead of returning false.
        /// </summary>
        public static bool IsEditable(bool throwException = false)
        {
            if (State == States.Loading)
                return true;

            if (throwException)
                throw new LogicCenterException("LogicSettings are not configurable at this moment");

            return false;
        }

        /// <summary>
        /// True only once loading has finished; with throwException it throws LogicCenterException
        /// instead of returning false.
        /// </summary>
        public static bool IsLoaded(bool throwException = false)
        {
            if (State == States.Loaded)
                return true;

            if (throwException)
                throw new LogicCenterException("LogicSettings are not loaded");

            return false;
        }

        /// <summary>
        /// The stage order matters. Validation needs every relation parsed, and the derivation
        /// passes follow relation chains recursively, remembering only the previous category, so
        /// they depend on the cycle check having passed. Indexing comes last so the global
        /// dictionaries also pick up derived backward and shortcut relations.
        /// </summary>
        private static void LoadFromAllDefinerTypes()
        {
            ParseLogicDefinitions();
            ValidateCategoryStructure();
            ParseCategoriesData();
            // GetSetting turns each working object into its LogicCategorySetting, whose Relations,
            // Properties, Events and Actions each list settings carrying the global Key used here.
            foreach (var logicCategorySettingObject in CategorySettingObjects.Values) {
                var categorySetting = logicCategorySettingObject.GetSetting();
                foreach (var relationSetting in categorySetting.Relations.Settings) {
                    RelationSettingDict.Add(relationSetting.Key, relationSetting);
                }
                foreach (var propertySetting in categorySetting.Properties.Settings) {
                    PropertySettingDict.Add(propertySetting.Key, propertySetting);
                }
                foreach (var eventSetting in categorySetting.Events.Settings) {
                    EventSettingDict.Add(eventSetting.Key, eventSetting);
                }
                foreach (var actionSetting in categorySetting.Actions.Settings) {
                    ActionSettingDict.Add(actionSetting.Key, actionSetting);
                }
            }
        }

        private static void ParseLogicDefinitions()
        {
            // Materialized with ToArray because it is enumerated twice below.
            var logicDefinitionTypes = ReflectionEX.GetTypesWithAttribute<LogicDefinitionAttribute>(false, true).ToArray();

            // Two passes: every category must exist before any relation is parsed, because
            // ParseRelation looks up its target category by key and would get null for a category
            // whose type comes later in the array.
            foreach (var definitionType in logicDefinitionTypes) {
                ParseLogicDefinitionType_Category(definitionType);
            }
            
            foreach (var definitionType in logicDefinitionTypes) {
                ParseLogicDefinitionType_Settings(definitionType);
            }
        }

        /// <summary>
        /// First pass for one definition type: registers its category key, creates the category,
        /// and stores its definer types and custom definers. A second type declaring an existing
        /// key throws LogicCenterException.
        /// </summary>
        private static void ParseLogicDefinitionType_Category(Type definerType)
        {
            LogicDefinitionAttribute logicDefinitionAttribute = definerType.GetCustomAttribute<LogicDefinitionAttribute>(true);

            TypeCategoryKeys.Add(definerType, logicDefinitionAttribute.Key);

            // Create LogicCategorySetting object.
            if (GetCategorySettingObject(logicDefinitionAttribute.Key) != null)
                throw new LogicCenterException("Category already exist: " + logicDefinitionAttribute.Key);

            // AddCategorySettingObject also requires State Loading; ShowName is set only when the
            // attribute supplies one.
            var categorySettingObject = AddCategorySettingObject(logicDefinitionAttribute.Key);
            if (logicDefinitionAttribute.ShowName != null)
                categorySettingObject.SetShowName(logicDefinitionAttribute.ShowName);

            var data = new DefinerData();
            // Collect related definer types
            data.definerTypes = CollectDefinerTypes();
            data.customDefiners = CollectDefiners();
            
            DefinerDataDict[categorySettingObject.Key] = data;
            
            // For a definer D deriving from B, plus an included type I, the recursion yields
            // object, B, D, then I (after its own base object). Each base is added before its
            // derived type.
            List<Type> CollectDefinerTypes()
            {
                var typeList = new List<Type>();

                void AddType(Type t)
                {
                    if (t is null)
                        return;
                    AddType(t.BaseType);
                    typeList.AddUnique(t);
                }
                
                AddType(definerType);

                // Included types come from every IncludeDefinerAttribute on the definer, inherited
                // ones too, and each attribute may list several types.
                foreach (var t in definerType.GetCustomAttributes<IncludeDefinerAttribute>(true)
                             .SelectMany(incAtt => incAtt.DefinitionTypes))
                    AddType(t);
                return typeList;
            }

            // Reads data.definerTypes, so it must run after that field is assigned; swapping the
            // two assignments above would enumerate null.
            List<BaseCustomDefiner> CollectDefiners()
            {
                var definerArray = new List<BaseCustomDefiner>();
                
                // An attribute on a shared base type is found through each category's chain, so
                // each such category gets its own definer instance.
                foreach (var customDefiner in data.definerTypes
                             .SelectMany(t => t.GetCustomAttributes<CustomDefinerAttribute>(true))) {
                    // Looks for an instance constructor with no parameters, public or not.
                    var constructor = customDefiner.DefinerType.GetConstructor(
                        BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                        null,
                        Type.EmptyTypes, null);
                    // Without a parameterless constructor the load fails and is rolled back, since
                    // OnEnumsLoaded is later called on every entry.
                    if (constructor == null)
                        throw new LogicCenterException("Custom definer has no parameterless constructor: " + customDefiner.DefinerType);
                    definerArray.Add((BaseCustomDefiner) constructor.Invoke(null));
                }

                return definerArray;
            }
        }

        /// <summary>
        /// Second pass for one definition type: parses the field-enum classes nested in each of its
        /// definer types into the already-created category, then notifies its custom definers.
        /// </summary>
        private static void ParseLogicDefinitionType_Settings(Type logicDefinitionType)
        {
            LogicDefinitionAttribute logicDefinitionAttribute =
                logicDefinitionType.GetCustomAttribute<LogicDefinitionAttribute>(true);
            var categorySettingObject = GetCategorySettingObject(logicDefinitionAttribute.Key);

            void ParseEnums(Type type)
            {
                // Only nested types declared directly on each chain type are examined; base types
                // contribute because they are in the chain themselves.
                foreach (var typeNestedType in type.GetNestedTypes(BindingFlags.Public | BindingFlags.NonPublic |
                                                                   BindingFlags.Instance | BindingFlags.Static |
                                                                   BindingFlags.DeclaredOnly)) {
                    if (typeNestedType.HasAttribute<LogicFieldEnumAttribute>(true)) {
                        ParseLogicEnumClass(categorySettingObject, typeNestedType);
                    }
                }
            }

            // The entry always exists here because the first pass stored one for every definition
            // type's category key.
            var data = DefinerDataDict[categorySettingObject.Key];

            foreach (var definerType in data.definerTypes) {
                ParseEnums(definerType);
            }
            
            // Runs after all enum classes of this category are parsed, but categories later in the
            // type array have not had their second pass yet.
            foreach (var customDefiner in data.customDefiners) {
                customDefiner.OnEnumsLoaded(categorySettingObject);
            }
        }

        /// <summary>
        /// Each qualifying field is a string constant whose value is the key. One field can yield a
        /// relation, a property, an event and an action at once, because each parser runs
        /// independently and returns when its own attribute is absent.
        /// </summary>
        public static void ParseLogicEnumClass(
            this LogicCategorySettingObject categorySettingObject,
            Type enumClassType)
        {
            foreach (var field in enumClassType.GetFields()
                         .Where(field => field.FieldType == typeof(string))
                         .Where(field => field.IsLiteral)
                         .Where((field => field.GetCustomAttribute<LogicFieldDefinitionAttribute>() != null))) {
                ParseRelation(field);
                ParseProperty(field);
                ParseEvent(field);
                ParseAction(field);
            }

            // Adds one relation whose target is looked up by key. An unknown target key is not
            // rejected here; the relation keeps a null target for ValidateCategoryStructure to
            // reject.
            void ParseRelation(FieldInfo relationField)
            {
                try {
                    var relationAttribute = relationField.GetCustomAttribute<RelationAttribute>();
                    if (relationAttribute is null)
                        return;

                    string key = (string) relationField.GetValue(null);
                    var targetCategory = GetCategorySettingObject(relationAttribute.TargetCategory);
                    var relation = categorySettingObject.AddRelation(key, targetCategory, relationAttribute.Type);
                    relation.ShowName = relationAttribute.ShowName;
                    relation.isGroup = relationAttribute.IsGroup;
                    relation.backwardShowName = relationAttribute.BackwardShowName;

                    // The four default-target flags change only when their attribute is present;
                    // otherwise the relation keeps whatever AddRelation gave it.
                    var defaultQueryTargetAttribute = relationField.GetCustomAttribute<DefaultQueryTargetAttribute>();
                    if (defaultQueryTargetAttribute != null)
                        relation.isDefaultQueryTarget = defaultQueryTargetAttribute.IsDefault;
                    var backwardDefaultQueryTargetAttribute =
                        relationField.GetCustomAttribute<BackwardDefaultQueryTargetAttribute>();
                    if (backwardDefaultQueryTargetAttribute != null)
                        relation.isDefaultQueryTarget_backward = backwardDefaultQueryTargetAttribute.IsDefault;

                    var defaultEventTargetAttribute = relationField.GetCustomAttribute<DefaultEventTargetAttribute>();
                    if (defaultEventTargetAttribute != null)
                        relation.isDefaultEventTarget = defaultEventTargetAttribute.IsDefault;
                    var backwardDefaultEventTargetAttribute =
                        relationField.GetCustomAttribute<BackwardDefaultEventTargetAttribute>();
                    if (backwardDefaultEventTargetAttribute != null)
                        relation.isDefaultEventTarget_backward = backwardDefaultEventTargetAttribute.IsDefault;
                } catch (LogicCenterException) {
                    DebugLogError("On parse relation: " + relationField.Name + " in " + enumClassType.Name + " Failed");
                    throw;
                }
            }

            // Adds one property per variant key produced by GenerateVariantKeys. The property's
            // model settings come from the attribute and are then adjusted by option attributes.
            void ParseProperty(FieldInfo propertyField)
            {
                try {
                    var propertyAttribute = propertyField.GetCustomAttribute<Definition.PropertyAttribute>();

                    // Declared before the null check but only called after it, so
                    // propertyAttribute is non-null inside.
                    void GenerateProperty(string variantKey)
                    {
                        string key = (string) propertyField.GetValue(null);
                        string showName = propertyAttribute.ShowName;
                        // An empty variant key means the original key and show name are used
                        // unchanged.
                        if (!variantKey.IsNullOrEmpty()) {
                            key = key.Concat_Key_Variant(variantKey);
                            showName = showName.ConcatShowName_ShowName_Variant(variantKey);
                        }
                        
                        var modelParam = new PropertyModelParam()
                        {
                            underlyingType = propertyAttribute.UnderlyingType,
                            additive = propertyAttribute.Additive,
                            incremental = propertyAttribute.Incremental,
                            preferTrue = propertyAttribute.PreferTrue,
                            baseVal = propertyAttribute.BaseValue,
                            enableMinByDefault = propertyAttribute.EnableMinByDefault,
                            enableMaxByDefault = propertyAttribute.EnableMaxByDefault
                        };
                        // Each option attribute receives the previous result and returns a new
                        // one, so they apply in the order GetCustomAttributes returns them.
                        foreach (var attribute in propertyField.GetCustomAttributes<PropertyModelOptionAttribute>()) {
                            modelParam = attribute.Process(modelParam);
                        }
                        var pro = categorySettingObject.AddProperty(key, propertyAttribute.ModelName, modelParam);
                        pro.ShowName = showName;
                        ParseBehaviour(propertyField, pro);
                        // Only ever sets configurable to true; without the attribute the value
                        // AddProperty gave is kept.
                        if (propertyField.GetCustomAttribute<ConfigurableAttribute>() != null) {
                            pro.configurable = true;
                        }
                    }

                    if (propertyAttribute is null)
                        return;

                    foreach (var variantKey in GenerateVariantKeys(propertyField)) {
                        GenerateProperty(variantKey);
                    }
                } catch (Exception) {
                    DebugLogError("On parse property: " + propertyField.Name + " in " + enumClassType.Name);
                    throw;
                }
            }

            // Same scheme as ParseProperty: one event per variant key, with tags, locality and
            // params taken from the field's attributes.
            void ParseEvent(FieldInfo eventField)
            {
                try {
                    var eventAttribute = eventField.GetCustomAttribute<EventAttribute>();
                    void GenerateEvent(string variantKey)
                    {
                        string key = (string) eventField.GetValue(null);
                        string showName = eventAttribute.ShowName;
                        if (!variantKey.IsNullOrEmpty()) {
                            key = key.Concat_Key_Variant(variantKey);
                            showName = showName.ConcatShowName_ShowName_Variant(variantKey);
                        }
                        var evt = categorySettingObject.AddEvent(key);
                        evt.ShowName = showName;
                        ParseBehaviour(eventField, evt);
                    }
                    if (eventAttribute is null)
                        return;
                    foreach (var variantKey in GenerateVariantKeys(eventField)) {
                        GenerateEvent(variantKey);
                    }
                } catch (Exception) {
                    DebugLogError("On parse event: " + eventField.Name + " in " + enumClassType.Name);
                    throw;
                }
            }

            // Same scheme as ParseEvent, adding one action per variant key.
            void ParseAction(FieldInfo actionField)
            {
                try {
                    var actionAttribute = actionField.GetCustomAttribute<ActionAttribute>();
                    void GenerateAction(string variantKey)
                    {
                        string key = (string) actionField.GetValue(null);
                        string showName = actionAttribute.ShowName;
                        if (!variantKey.IsNullOrEmpty()) {
                            key = key.Concat_Key_Variant(variantKey);
                            showName = showName.ConcatShowName_ShowName_Variant(variantKey);
                        }
                        
                        var act = categorySettingObject.AddAction(key);
                        act.ShowName = showName;
                        ParseBehaviour(actionField, act);
                    }
                    if (actionAttribute is null)
                        return;
                    foreach (var variantKey in GenerateVariantKeys(actionField)) {
                        GenerateAction(variantKey);
                    }
                } catch (LogicCenterException) {
                    DebugLogError("On parse action: " + actionField.Name + " in " + enumClassType.Name);
                    throw;
                }
            }

            // With no attribute this yields only "". With GenerateOriginal and keys A, B it yields
            // "", A, B; without GenerateOriginal it yields A, B. With neither original nor keys it
            // yields nothing, so the field adds no setting.
            IEnumerable<string> GenerateVariantKeys(FieldInfo variantField)
            {
                var generateVariantAttribute = variantField.GetCustomAttribute<GenerateVariantAttribute>();
                if (generateVariantAttribute is null || generateVariantAttribute.GenerateOriginal)
                    yield return string.Empty;

                if (generateVariantAttribute is null || ListEX.IsNullOrEmpty(generateVariantAttribute.VariantKeys))
                    yield break;

                foreach (var variantKey in generateVariantAttribute.VariantKeys)
                    yield return variantKey;
            }

            // Copies tags, the local flag and ordered parameters from the field's attributes onto
            // the setting object.
            void ParseBehaviour(FieldInfo fieldInfo, LogicFieldSettingObject logicFieldSettingObject)
            {
                // Tags
                foreach (var tagsAttribute in fieldInfo.GetCustomAttributes<TagsAttribute>()) {
                    logicFieldSettingObject.tags.AddRangeOrNull(tagsAttribute.Tags);
                }

                // IsLocal
                var isLocalAttribute = fieldInfo.GetCustomAttribute<IsLocalAttribute>();
                if (isLocalAttribute != null) {
                    logicFieldSettingObject.isLocal = isLocalAttribute.IsLocal;
                }

                // Params
                int index = 0;
                // Param indices must run 0, 1, 2 with no gaps. Indices 0 and 2 sort to 0, 2; the
                // second fails at index 1 with "The 1-th param is missing". Duplicates 0, 0 also
                // fail at index 1.
                foreach (var paramAttribute in fieldInfo.GetCustomAttributes<ParamAttribute>().OrderBy(paramAttribute => paramAttribute.Index)) {
                    if (paramAttribute.Index != index)
                        throw new LogicCenterException(string.Format("The {0}-th param is missing", index));
                    logicFieldSettingObject.paramSettings.Add(paramAttribute.GetParamSettingObject());
                    ++index;
                }
            }
        }

        /// <summary>
        /// Throws LogicCenterException if a category has two relations, properties, events or
        /// actions with the same Key. It also throws if the graph of Standard and Contains
        /// relations has a cycle; this is checked with Kahn's topological sort.
        /// </summary>
        private static void ValidateCategoryStructure()
        {
            // Check duplicated local keys.
            foreach (var category in CategorySettingObjects.Values) {
                // A fresh set per kind, so the same key may appear once among properties and once
                // among events of one category.
                using (Buffers.Set<string> set = Buffers.SpawnSet<string>()) {
                    foreach (var propertySettingObject in category.propertySettings)
                    {
                        if (!set.Add(propertySettingObject.Key))
                            throw new LogicCenterException("Duplicated key '" + propertySettingObject.localKey + "' in '" + category.Key + "' Properties.");
                    }
                }

                using (Buffers.Set<string> set = Buffers.SpawnSet<string>()) {
                    foreach (var eventSettingObject in category.eventSettings)
                    {
                        if (!set.Add(eventSettingObject.Key))
                            throw new LogicCenterException("Duplicated key '" + eventSettingObject.localKey + "' in '" + category.Key + "' Events.");
                    }
                }

                using (Buffers.Set<string> set = Buffers.SpawnSet<string>()) {
                    foreach (var actionSettingObject in category.actionSettings)
                    {
                        if (!set.Add(actionSettingObject.Key))
                            throw new LogicCenterException("Duplicated key '" + actionSettingObject.localKey + "' in '" + category.Key + "' Actions.");
                    }
                }

                using (Buffers.Set<string> set = Buffers.SpawnSet<string>()) {
                    foreach (var relationSettingObject in category.relationSettings)
                    {
                        if (!set.Add(relationSettingObject.Key))
                            throw new LogicCenterException("Duplicated key '" + relationSettingObject.localKey + "' in '" + category.Key + "' Relations.");
                    }
                }
            }
            
            // Check relation attribute
            using (Buffers.Dict<LogicCategorySettingObject, int> inDegree = Buffers.SpawnDict<LogicCategorySettingObject, int>()) {
                foreach (var category in CategorySettingObjects.Values) {
                    // Every category starts at in-degree zero, so categories with no incoming
                    // edges are still present in the check.
                    inDegree.Add(category, 0);
                }

                foreach (var category in CategorySettingObjects.Values) {
                    foreach (var relation in category.relationSettings) {
                        // A null target fails the load here, so it is rolled back, before the
                        // in-degree lookup below would use null as a dictionary key.
                        if (relation.targetCategory == null) {
                            throw new LogicCenterException("relation target null: " + relation.Key);
                        }
                        // Only Standard and Contains relations form edges here; every other
                        // relation type is ignored by the cycle check.
                        switch (relation.type) {
                            case LogicRelationSetting.RelationTypes.Standard:
                            case LogicRelationSetting.RelationTypes.Contains:
                                ++inDegree[relation.targetCategory];
                                break;
                        }
                    }
                }

                // Starts from the categories nothing points to; each dequeued category removes its
                // outgoing edges.
                using (Buffers.Queue<LogicCategorySettingObject> queue = Buffers.SpawnQueue<LogicCategorySettingObject>()) {
                    foreach (var categoryRelationPair in inDegree) {
                        if (categoryRelationPair.Value == 0)
                            queue.Enqueue(categoryRelationPair.Key);
                    }

                    while (queue.Count != 0) {
                        var category = queue.Dequeue();

                        foreach (var relation in category.relationSettings) {
                            switch (relation.type) {
                                case LogicRelationSetting.RelationTypes.Standard:
                                case LogicRelationSetting.RelationTypes.Contains:
                                    // Example: with A→B and B→C, degrees are A0 B1 C1, and the
                                    // removals reach zero for all. Adding C→B gives B2; after A, B
                                    // stays at 1 and C stays at 1, so the check below throws. A
                                    // self-relation never reaches zero either.
                                    if (--inDegree[relation.targetCategory] == 0) {
                                        queue.Enqueue(relation.targetCategory);
                                    }
                                    break;
                            }
                        }
                    }

                    if (inDegree.Any(pair => pair.Value != 0))
                        throw new LogicCenterException("Found circle in category relations.");
                }
            }
        }

        /// <summary>
        /// Four passes, each over every category. Later passes follow relations that earlier passes
        /// add to other categories, so a pass must finish everywhere before the next begins. Reset
        /// runs first on each category's parsed data.
        /// </summary>
        private static void ParseCategoriesData()
        {
            foreach (var categorySetting in CategorySettingObjects.Values) {
                categorySetting.parsedData.Reset();
            }

            // Backward relations must exist on every category before the next passes, which walk
            // Standard_Backward and Contains_Backward edges.
            foreach (var categorySetting in CategorySettingObjects.Values) {
                AddBackwardRelations(categorySetting);
            }

            foreach (var categorySetting in CategorySettingObjects.Values) {
                ParseReachableCategories(categorySetting);
            }

            foreach (var categorySetting in CategorySettingObjects.Values) {
                // Runs last, after the reachable-category lists are built.
                AddShortcuts(categorySetting);
            }
        }

        /// <summary>
        /// Find all sources should look up for this category source, and all reachable sources
        /// of this category source.
        /// </summary>
        /// <param name="category">The category to be parsed.</param>
        private static void ParseReachableCategories(LogicCategorySettingObject category)
        {
            // Collects the root containers of the category. It follows Contains_Backward edges
            // upward and keeps the categories that have none. If X contains Y, parsing Y or X
            // gives [X].
            using (Buffers.List<LogicCategorySettingObject> visitedNodes = Buffers.SpawnList<LogicCategorySettingObject>())
            {
                using (Buffers.Set<object> visitedMainNodes = Buffers.SpawnSet<object>())
                {
                    ListNodeMainPath(category,visitedMainNodes,visitedNodes);
                }
                {
                    // Query targets: for each root, its Standard ancestors (FirstTravel) and the
                    // root with its Standard descendants (SecondTravel). Each visited category
                    // adds itself and everything it transitively contains.
                    using var answerMainNodes = Buffers.SpawnSet<LogicCategorySettingObject>();

                    void ListAlternative(LogicCategorySettingObject categorySettingObject)
                    {
                        if (answerMainNodes.Contains(categorySettingObject))
                            return;
                        answerMainNodes.Add(categorySettingObject);
                        foreach (var relationSettingObject in categorySettingObject.relationSettings) {
                            if (relationSettingObject.type == LogicRelationSetting.RelationTypes.Contains) {
                                ListAlternative(relationSettingObject.targetCategory);
                            }
                        }
                    }
                
                    // One visited set serves all roots, so a category reachable from several roots
                    // is expanded once.
                    using (Buffers.Set<object> visitedMainNodes = Buffers.SpawnSet<object>()) {
                        foreach (var node in visitedNodes) {
                            FirstTravel(node, visitedMainNodes, ListAlternative);
                            SecondTravel(node, visitedMainNodes, ListAlternative);
                        }
                    }

                    category.parsedData.onQueryCategories.AddRange(answerMainNodes);
                }
                {
                    // Event targets: each root and its Standard ancestors, each with its
                    // transitive Contains closure; unlike query targets, Standard descendants are
                    // not included.
                    using var answerMainNodes = Buffers.SpawnSet<LogicCategorySettingObject>();
                
                    void ListAlternative(LogicCategorySettingObject categorySettingObject) 
                    {
                        if (answerMainNodes.Contains(categorySettingObject))
                            return;
                        answerMainNodes.Add(categorySettingObject);
                        foreach (var relationSettingObject in categorySettingObject.relationSettings) {
                            if (relationSettingObject.type == LogicRelationSetting.RelationTypes.Contains) {
                                ListAlternative(relationSettingObject.targetCategory);
                            }
                        }
                    }

                    using (Buffers.Set<object> visitedMainNodes = Buffers.SpawnSet<object>()) { 
                        foreach (var node in visitedNodes) {
                            // FirstTravel never passes its starting category to the callback, so
                            // the root is added here directly.
                            if (!answerMainNodes.Contains(node))
                                ListAlternative(node);
                            FirstTravel(node, visitedMainNodes, ListAlternative);
                        }
                    }
                    category.parsedData.onEventCategories.AddRange(answerMainNodes);
                }
            }
            // Actions target only the category itself.
            category.parsedData.onActionCategories.Add(category);
        }

        /// <summary>
        /// Add backward relations to normal relations
        /// </summary>
        private static void AddBackwardRelations(LogicCategorySettingObject categorySettingObject)
        {
            using (Buffers.List<LogicRelationSettingObject> relationList = Buffers.SpawnList<LogicRelationSettingObject>(
                       categorySettingObject.relationSettings.Where(
                           relationSettingObject => relationSettingObject.IsForward))) {
                foreach (var relationSettingObject in relationList) {
                    var backwardRelation = relationSettingObject.targetCategory
                        .AddRelation(relationSettingObject.NewBackwardRelationSettingObject());
                    backwardRelation.isGroup = false;
                }
            }
        }

        /// <summary>
        /// One shortcut found by AddShortcuts: where the path ends, whether any step on it is a
        /// group, and its relations in order from the source category.
        /// </summary>
        struct ShortcutData
        {
            public LogicCategorySettingObject target;
            public bool isGroup;
            public List<LogicRelationSettingObject> path;
        }
        /// <summary>
        /// Find available paths which pass through more than one relation segment
        /// and add them as shortcut relations.
        /// </summary>
        private static void AddShortcuts(LogicCategorySettingObject categorySettingObject)
        {
            // path and isGroup are pushed and popped together; the top of isGroup is the OR of all
            // group flags on the current path. Pushing false then true gives true, and a further
            // false stays true.
            Stack<LogicRelationSettingObject> path = new Stack<LogicRelationSettingObject>();
            Stack<bool> isGroup = new Stack<bool>();
            
            List<ShortcutData> shortcutDataList = new List<ShortcutData>();

            // Walks from c upward through containers (Contains_Backward), exploring Standard
            // parents and children at every level. last blocks walking straight back along the
            // edge just taken.
            void TravelContainer(LogicCategorySettingObject c, LogicCategorySettingObject last)
            {
                TravelMainParents(c, last);
                TravelMainChildren(c, last);
                foreach (var pair in c.relationSettings) {
                    if (pair.type != LogicRelationSetting.RelationTypes.Contains_Backward)
                        continue;
                    if (pair.targetCategory == last)
                        continue;
                    path.Push(pair);
                    isGroup.Push(isGroup.Count == 0 ? pair.isGroup : pair.isGroup || isGroup.Peek());
                    TravelContainer(pair.targetCategory, c);
                    path.Pop();
                    isGroup.Pop();
                }
            }

            // Climbs Standard_Backward edges; at each parent it records the parent and the
            // categories it contains, then keeps climbing.
            void TravelMainParents(LogicCategorySettingObject c, LogicCategorySettingObject last)
            {
                foreach (var pair in c.relationSettings) {
                    if (pair.type != LogicRelationSetting.RelationTypes.Standard_Backward)
                        continue;
                    if (pair.targetCategory == last)
                        continue;
                    path.Push(pair);
                    isGroup.Push(isGroup.Count == 0 ? pair.isGroup : pair.isGroup || isGroup.Peek());
                    TravelContains(pair.targetCategory, c);
                    TravelMainParents(pair.targetCategory, c);
                    path.Pop();
                    isGroup.Pop();
                }
            }

            // Records c and what it contains, then descends through Standard edges and repeats at
            // each child.
            void TravelMainChildren(LogicCategorySettingObject c, LogicCategorySettingObject last)
            {
                TravelContains(c, last);
                foreach (var pair in c.relationSettings) {
                    if (pair.type != LogicRelationSetting.RelationTypes.Standard)
                        continue;
                    if (pair.targetCategory == last)
                        continue;
                    path.Push(pair);
                    isGroup.Push(isGroup.Count == 0 ? pair.isGroup : pair.isGroup || isGroup.Peek());
                    TravelMainChildren(pair.targetCategory, c);
                    path.Pop();
                    isGroup.Pop();
                }
            }

            // Records a shortcut only when at least two relations have been taken, since a single
            // relation already exists as an ordinary one. Then it recurses into contained
            // categories.
            void TravelContains(LogicCategorySettingObject c, LogicCategorySettingObject last)
            {
                if (path.Count > 1) {
                    shortcutDataList.Add(new ShortcutData
                    {
                        target = c,
                        isGroup = isGroup.Peek(),
                        path = new List<LogicRelationSettingObject>(path.Reverse())
                    });
                }

                foreach (var pair in c.relationSettings) {
                    if (pair.type != LogicRelationSetting.RelationTypes.Contains)
                        continue;
                    if (pair.targetCategory == last)
                        continue;
                    path.Push(pair);
                    isGroup.Push(isGroup.Count == 0 ? pair.isGroup : pair.isGroup || isGroup.Peek());
                    TravelContains(pair.targetCategory, c);
                    path.Pop();
                    isGroup.Pop();
                }
            }

            // Starts with an empty path and no previous category, so nothing is recorded for the
            // category itself.
            TravelContainer(categorySettingObject, null);

            foreach (var data in shortcutDataList) {
                using (Buffers.List<string> keyList = Buffers.SpawnList<string>()) {
                    using (Buffers.List<string> showNameList = Buffers.SpawnList<string>()) {
                        foreach (var relationSettingObject in data.path) {
                            keyList.Add(relationSettingObject.localKey);
                            showNameList.Add(relationSettingObject.ShowName);
                        }
                        // The key joins local keys with "." and the show name joins show names
                        // with "/": a path through relations with local keys parent and items gets
                        // key parent.items.
                        var shortcutSetting = categorySettingObject.AddRelation(string.Join(".", keyList),
                            data.target,
                            LogicRelationSetting.RelationTypes.Shortcut);
                        shortcutSetting.ShowName = string.Join("/", showNameList);
                        shortcutSetting.shortcutPath.AddRange(data.path);
                        shortcutSetting.isGroup = data.isGroup;
                    }
                }
            }
        }
        
        /// <summary>
        /// Depth-first over Standard_Backward edges, calling action once for each ancestor not yet
        /// in visitedMain; the starting category itself is not passed to action.
        /// </summary>
        private static void FirstTravel(LogicCategorySettingObject categorySettingObject, Buffers.Set<object> visitedMain, Action<LogicCategorySettingObject> action)
        {
            foreach (var relationSetting in categorySettingObject.relationSettings) {
                if (relationSetting.type == LogicRelationSetting.RelationTypes.Standard_Backward) {
                    var target = relationSetting.targetCategory;
                    if (visitedMain.Contains(target))
                        continue;
                    visitedMain.Add(target);
                    action.Invoke(target);
                    FirstTravel(target, visitedMain, action);
                }
            }
        }

        /// <summary>
        /// Calls action on the category unless it was already visited, then recurses into unvisited
        /// Standard children.
        /// </summary>
        private static void SecondTravel(LogicCategorySettingObject categorySettingObject,
            Buffers.Set<object> visitedMain, Action<LogicCategorySettingObject> action)
        {
            if (visitedMain.Contains(categorySettingObject))
                return;
            visitedMain.Add(categorySettingObject);
            action.Invoke(categorySettingObject);
            foreach (var relationSettingObject in categorySettingObject.relationSettings) {
                if (relationSettingObject.type == LogicRelationSetting.RelationTypes.Standard) {
                    var child = relationSettingObject.targetCategory;
                    if (!visitedMain.Contains(child))
                        SecondTravel(child, visitedMain, action);
                }
            }
        }
        
        /// <summary>
        /// Appends to answerMainNodes the categories reached through Contains_Backward edges that
        /// have no Contains_Backward relation of their own, visiting each category once.
        /// </summary>
        private static void ListNodeMainPath(LogicCategorySettingObject categorySettingObject, 
                                      Buffers.Set<object> visitedMainNodes, 
                                      Buffers.List<LogicCategorySettingObject> answerMainNodes)
        {
            if (visitedMainNodes.Contains(categorySettingObject)) return;
            visitedMainNodes.Add(categorySettingObject);
            // Stays true only when the category has no Contains_Backward relation, meaning nothing
            // contains it.
            bool isOrigin = true;
            foreach (var relationSettingObject in categorySettingObject.relationSettings) {
                if (relationSettingObject.type == LogicRelationSetting.RelationTypes.Contains_Backward) {
                    isOrigin = false;
                    ListNodeMainPath(relationSettingObject.targetCategory, visitedMainNodes, answerMainNodes);
                }
            }

            if (isOrigin) {
                answerMainNodes.Add(categorySettingObject);
            }
        }
        #endregion

        #region CategorySettingObject Management

        /// <summary>
        /// Returns the live working map; IsEditable(true) throws LogicCenterException whenever
        /// State is not Loading.
        /// </summary>
        public static Dictionary<string, LogicCategorySettingObject> GetCategorySettingObjects()
        {
            if (IsEditable(true)) {
                return CategorySettingObjects;
            }

            return null;
        }

        /// <summary>
        /// Throws outside Loading; callers such as the first parse pass treat a null result as a
        /// missing category.
        /// </summary>
        public static LogicCategorySettingObject GetCategorySettingObject(string key)
        {
            if (IsEditable(true)) {
                return CategorySettingObjects.TryGetValue(key);
            }

            return null;
        }

        public static void AddCategorySettingObject(LogicCategorySettingObject settingObject)
        {
            if (IsEditable(true)) {
                CategorySettingObjects.Add(settingObject.Key, settingObject);
            }
        }

        /// <summary>
        /// Creates and registers a category; Dictionary.Add throws ArgumentException if the key is
        /// already taken.
        /// </summary>
        public static LogicCategorySettingObject AddCategorySettingObject(string key)
        {
            LogicCategorySettingObject categorySettingObject = new LogicCategorySettingObject(key);
            AddCategorySettingObject(categorySettingObject);
            return categorySettingObject;
        }

        #endregion

        #region CategorySetting

        /// <summary>
        /// Does no State check. A null key returns null, or throws ArgumentNullException when
        /// throwException is set; an unknown key returns null or throws LogicCenterException.
        /// </summary>
        public static LogicCategorySetting GetCategorySetting(string key, bool throwException = false)
        {
            if (key is null) {
                if (throwException)
                    throw new ArgumentNullException("key");
                return null;
            }

            if (CategorySettingObjects.TryGetValue(key, out var categorySettingObject)) {
                return categorySettingObject.GetSetting();
            }

            if (throwException)
                throw new LogicCenterException("Cannot find category: " + key);

            return null;
        }

        /// <summary>
        /// Missing keys produce null entries, which go to filter as null and are added to result
        /// when no filter is given.
        /// </summary>
        public static void GetCategorySetting(IEnumerable<string> keys, IList<LogicCategorySetting> result,
            Func<LogicCategorySetting, bool> filter = null)
        {
            foreach (var key in keys) {
                var categorySetting = GetCategorySetting(key);
                if (filter is null || filter(categorySetting)) {
                    result.Add(categorySetting);
                }
            }
        }

        /// <summary>
        /// Returns null until loaded. Otherwise it resolves through base types and caches the
        /// answer: for Foo deriving from Bar with key K, Foo is missed, Bar gives K, and Foo→K is
        /// cached. A chain with no key ends at a null type, so null is cached.
        /// </summary>
        public static string GetCategoryKey(Type type)
        {
            if (!IsLoaded())
                return null;
            if (type is null)
                return null;
            if (!TypeCategoryKeys.TryGetValue(type, out var key)) {
                key = GetCategoryKey(type.BaseType);
                TypeCategoryKeys[type] = key;
            }
            return key;
        }

        public static bool ContainsCategory(string key)
        {
            if (key is null)
                return false;
            
            return CategorySettingObjects.ContainsKey(key);
        }

        /// <summary>
        /// Result has the same length and order as keys; every key must name an existing category,
        /// since the show name is read without a null check.
        /// </summary>
        public static string[] GetCategoryShowNames(IList<string> keys)
        {
            string[] showNames = new string[keys.Count];
            for ( int i = 0 ; i < showNames.Length ; ++i ) {
                var categorySetting = GetCategorySetting(keys[i]);
                showNames[i] = categorySetting.ShowName;
            }

            return showNames;
        }

        #endregion

        #region RelationSetting

        public static ReadOnlyDictionary<string, LogicRelationSetting> RelationSettings { get; } =
            RelationSettingDict.ToReadOnly();

        /// <summary>
        /// Looks up by global key; a missing key throws a plain Exception only when assertExist is
        /// set.
        /// </summary>
        public static LogicRelationSetting GetRelation(string key, bool assertExist = false)
        {
            LogicRelationSetting setting = RelationSettingDict.TryGetValue(key);
            if (setting is null && assertExist) {
                throw new Exception("Cannot find relation: " + (key ?? "null"));
            }

            return setting;
        }

        /// <summary>
        /// Resolves the category first; with assertExist, a missing category throws from
        /// GetCategorySetting before the local key is checked.
        /// </summary>
        public static LogicRelationSetting GetRelation(string category, string localKey, bool assertExist = false)
        {
            var categorySetting = GetCategorySetting(category, assertExist);
            if (categorySetting is null)
                return null;

            var setting = categorySetting.Relations.LocalKeys.TryGetValue(localKey);
            if (setting is null && assertExist)
                throw new Exception("Cannot find relation in " + category + ": " + localKey);
            return setting;
        }
        #endregion

        #region PropertySetting

        public static ReadOnlyDictionary<string, LogicPropertySetting> PropertySettings { get; } =
            PropertySettingDict.ToReadOnly();

        public static LogicPropertySetting GetProperty(string key, bool assertExist = false)
        {
            LogicPropertySetting setting = PropertySettingDict.TryGetValue(key);
            if (setting is null && assertExist) {
                throw new Exception("Cannot find property: " + (key ?? "null"));
            }

            return setting;
        }

        public static LogicPropertySetting GetProperty(string category, string localKey, bool assertExist = false)
        {
            var categorySetting = GetCategorySetting(category, assertExist);
            if (categorySetting is null)
                return null;

            var setting = categorySetting.Properties.LocalKeys.TryGetValue(localKey);
            if (setting is null && assertExist)
                throw new Exception("Cannot find property in " + category + ": " + localKey);
            return setting;
        }

        #endregion

        #region EventSetting

        public static ReadOnlyDictionary<string, LogicEventSetting> EventSettings { get; } = EventSettingDict.ToReadOnly();

        public static LogicEventSetting GetEvent(string key, bool assertExist = false)
        {
            LogicEventSetting setting = EventSettingDict.TryGetValue(key);
            if (setting is null && assertExist) {
                throw new Exception("Cannot find event: " + (key ?? "null"));
            }
            return setting;
        }

        public static LogicEventSetting GetEvent(string category, string localKey, bool assertExist = false)
        {
            var categorySetting = GetCategorySetting(category, assertExist);
            if (categorySetting is null)
                return null;

            var setting = categorySetting.Events.LocalKeys.TryGetValue(localKey);
            if (setting is null && assertExist)
                throw new Exception("Cannot find property in " + category + ": " + localKey);
            return setting;
        }
        #endregion

        #region ActionSetting

        public static ReadOnlyDictionary<string, LogicActionSetting> ActionSettings { get; } = ActionSettingDict.ToReadOnly();

        public static LogicActionSetting GetAction(string key, bool assertExist = false)
        {
            LogicActionSetting setting = ActionSettingDict.TryGetValue(key);
            if (setting is null && assertExist) {
                throw new Exception("Cannot find action: " + (key ?? "null"));
            }
            return setting;
        }
        
        public static LogicActionSetting GetAction(string category, string localKey, bool assertExist = false)
        {
            var categorySetting = GetCategorySetting(category, assertExist);
            if (categorySetting is null)
                return null;

            var setting = categorySetting.Actions.LocalKeys.TryGetValue(localKey);
            if (setting is null && assertExist)
                throw new Exception("Cannot find property in " + category + ": " + localKey);
            return setting;
        }

        #endregion

        #region PropertyComponentSetting

        /// <summary>
        /// A missing property gives a null component through the ?. operator, so both kinds of
        /// absence lead to the same assertExist check.
        /// </summary>
        public static LogicPropertyComponentSetting GetPropertyComponent(string propertyKey, string component, 
            bool assertExist = false)
        {
            var propertySetting = GetProperty(propertyKey);
            var componentSetting = propertySetting?.GetComponentSetting(component);
            if (assertExist && componentSetting is null)
                throw new Exception("Cannot find property-component: " + propertyKey + "-" + component);
            return componentSetting;
        }

        public static LogicPropertyComponentSetting GetPropertyComponent(string category, string localKey, string component, 
            bool assertExist = false)
        {
            var propertySetting = GetProperty(category, localKey);
            var componentSetting = propertySetting?.GetComponentSetting(component);
            if (assertExist && componentSetting is null)
                throw new Exception("Cannot find property-component in " + category + ": " + localKey + "-" + component);
            return componentSetting;
        }
        #endregion
        
        #region Contains

        /// <summary>
        /// The Contains members never throw for a missing entry; they call the lookups with
        /// assertExist off and test for null.
        /// </summary>
        public static bool ContainsRelation(string key)
        {
            return GetRelation(key) != null;
        }

        public static bool ContainsRelation(string category, string localKey)
        {
            return GetRelation(category, localKey) != null;
        }

        public static bool ContainsProperty(string key)
        {
            return GetProperty(key) != null;
        }

        public static bool ContainsProperty(string category, string localKey)
        {
            return GetProperty(category, localKey) != null;
        }

        /// <summary>
        /// False when the property is missing; otherwise the property's own component check
        /// decides.
        /// </summary>
        public static bool ContainsPropertyComponent(string key, string component)
        {
            var ps = GetProperty(key);
            return ps != null && ps.ContainsComponentSetting(component);
        }

        public static bool ContainsPropertyComponent(string category, string localKey, string component)
        {
            var ps = GetProperty(category, localKey);
            return ps != null && ps.ContainsComponentSetting(component);
        }

        public static bool ContainsEvent(string key)
        {
            return GetEvent(key) != null;
        }

        public static bool ContainsEvent(string category, string localKey)
        {
            return GetEvent(category, localKey) != null;
        }

        public static bool ContainsAction(string key)
        {
            return GetAction(key) != null;
        }
        
        public static bool ContainsAction(string category, string localKey)
        {
            return GetAction(category, localKey) != null;
        }
        #endregion

        #region Get ShowNames

        /// <summary>
        /// Every key must exist: the null-forgiving operator only silences compiler warnings, so a
        /// missing key throws NullReferenceException while the array is built.
        /// </summary>
        public static string[] GetRelationShowNames(IEnumerable<string> keys)
        {
            return keys.Select(k => GetRelation(k)!.ShowName).ToArray();
        }
        
        public static string[] GetRelationShowNames(string category, IEnumerable<string> localKeys)
        {
            return localKeys.Select(k => GetRelation(category, k)!.ShowName).ToArray();
        }

        public static string[] GetPropertyShowNames(IEnumerable<string> keys)
        {
            return keys.Select(k => GetProperty(k)!.ShowName).ToArray();
        }
        
        public static string[] GetPropertyShowNames(string category, IEnumerable<string> localKeys)
        {
            return localKeys.Select(k => GetProperty(category, k)!.ShowName).ToArray();
        }

        /// <summary>
        /// The property and every component must exist, since neither lookup result is null-checked
        /// before ShowName is read.
        /// </summary>
        public static string[] GetPropertyComponentShowNames(string property, IEnumerable<string> components)
        {
            var ps = GetProperty(property);
            return components.Select(c => ps.GetComponentSetting(c).ShowName).ToArray();
        }

        public static string[] GetEventShowNames(IEnumerable<string> keys)
        {
            return keys.Select(k => GetEvent(k)!.ShowName).ToArray();
        }
        
        public static string[] GetEventShowNames(string category, IEnumerable<string> localKeys)
        {
            return localKeys.Select(k => GetEvent(category, k)!.ShowName).ToArray();
        }

        public static string[] GetActionShowNames(IEnumerable<string> keys)
        {
            return keys.Select(k => GetAction(k)!.ShowName).ToArray();
        }
        
        public static string[] GetActionShowNames(string category, IEnumerable<string> localKeys)
        {
            return localKeys.Select(k => GetAction(category, k)!.ShowName).ToArray();
        }
        #endregion
    }
}
