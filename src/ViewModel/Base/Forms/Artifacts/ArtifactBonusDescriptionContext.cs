/*
 * Turns an artifact's bonus data into two display strings: a target name and a multi-line list of
 * colored bonus values, each followed by a localized label. Every constructor and Init overload
 * ends in InitTexts. It receives either a ready Description or one composed from the artifact info
 * of a static object type, which can itself be looked up from a SceneObject's TypeId.
 */
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.Artifacts
{
	public class ArtifactBonusDescriptionContext : SimpleContext
    {
        public readonly StringProperty TargetName = new StringProperty();
        public readonly StringProperty SpecificationText = new StringProperty();

        /// <summary>
        /// Leaves both texts unset until one of the Init overloads is called.
        /// </summary>
        public ArtifactBonusDescriptionContext() 
		{
		}
	
		public ArtifactBonusDescriptionContext(SceneObject artifact)
		{
            Init(artifact);
		}

        public ArtifactBonusDescriptionContext(ArtifactUtils.Description description)
        {
            Init(description);
        }

        public void Init(SceneObject artifact)
        {
            var objectType = StaticData.GetObjectType(artifact.TypeId);
            Init(objectType);
        }
        
        public void Init(SceneObjectType objectType)
        {
            // A fresh Description is the fallback when the type is missing or carries no artifact
            // info, so InitTexts still runs in those cases.
            ArtifactUtils.Description description = new ArtifactUtils.Description();

            if (objectType != null)
            {
                ArtifactTypeInfo artifactInfo = objectType.ArtifactInfo;
                if (artifactInfo != null)
                {
                    description = ArtifactUtils.ComposeDescriptionByType(artifactInfo);
                }
            }

            InitTexts(description);
        }

        public void Init(ArtifactUtils.Description description)
        {
            InitTexts(description);
        }

        private void InitTexts(ArtifactUtils.Description description)
        {
            TargetName.Set(description.TargetName);

            var concatenatedSpecifications = string.Empty;
            foreach(var specification in description.Specifications)
            {
                // Only positive bonuses get an explicit plus, while a negative value prints its
                // own minus and zero has no sign. For example, Bonus 15 with IsNeedPercent becomes
                // "+15% " before being color-wrapped.
                var colorPrefix =  specification.Value.Bonus > 0 ? "+" : string.Empty;
                var specificationValue = string.Concat(colorPrefix, specification.Value.Bonus, specification.Value.IsNeedPercent ? "% " : " ");
                var valueColored = ArtifactUtils.WrapByBBColor(specificationValue, specification.Value.Color);
                // Every entry ends in a newline, so the final text carries a trailing line break;
                // each specification's key is the localization key for its label.
                concatenatedSpecifications += string.Concat(valueColored, Localization.Get(specification.Key), "\n");
            }
            SpecificationText.Set(concatenatedSpecifications);
        }
    }
}
