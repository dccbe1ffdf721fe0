/*
 * Describes a loan offer in JSON and copies it onto a LoanInfo. The SVG icon is resolved by asset
 * name, and the numeric terms are copied unchanged.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BelnoTor.ContentCreationModels
{
    [ContentCreationModel(entityType = typeof(LoanInfo))]
    public class CCLoanInfoModel : CCSingleSOModel<LoanInfo>
    {
        /// <summary>
        /// The JSON gives the loan type as the name of a LoanType member.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public LoanType type;
        
        /// <summary>
        /// The alias names obj.title, where displayName ends up; in the same way, svgIcon is stored
        /// in obj.icon as a resolved SVGAsset.
        /// </summary>
        [CCMValidationFieldAlias("title")]
        public string displayName;
        [CCMValidationFieldAlias("icon")]
        public string svgIcon;
        public float amount;
        public float apr;
        public int duration;
        public int firstPaymentAfter;

        public override void LoadData()
        {
            obj.type = type;
            obj.title = displayName;
            obj.icon = ContentCreationUtil.ResolveAsset<SVGImporter.SVGAsset>(svgIcon);
            obj.amount = amount;
            obj.apr = apr;
            obj.duration = duration;
            obj.firstPaymentAfter = firstPaymentAfter;
        }
    }
}
