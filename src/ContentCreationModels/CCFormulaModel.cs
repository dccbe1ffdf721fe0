/*
 * Copies a formula string from JSON onto a Formula asset, which CCProductDefinitionModel then
 * resolves by name as a price.
 */
using Newtonsoft.Json;
using BelnoTor.ContentCreationModels;
using UnityEngine;

namespace BelnoTor.ContentCreationModels
{
    [ContentCreationModel(entityType = typeof(Formula))]
    public class CCFormulaModel : CCSingleSOModel<Formula>
    {
	    public string formula;
	    
	    public override void LoadData()
	    {
		    obj.formula = formula;
	    }
    }
}
