/*
 * Makes Json.NET treat any type implementing IDictionary or a generic IDictionary<,> as an array,
 * so its entries are written and read as a JSON array of key-value items rather than an object;
 * every other type keeps the default contract.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Serialization;

namespace SafetyProduct.Helpers
{
    /// <summary>
    /// Show dictionary as array.
    /// </summary>
    public class DictionaryAsArrayResolver : DefaultContractResolver
	{
		/// <inheritdoc />
		protected override Newtonsoft.Json.Serialization.JsonContract CreateContract(System.Type objectType)
		{
			if (objectType.GetInterfaces()
				.Any(i => i == typeof(IDictionary) || 
						  i.IsGenericType &&
						  i.GetGenericTypeDefinition() == typeof(IDictionary<,>)))
			{
				return base.CreateArrayContract(objectType);
			}
			return base.CreateContract(objectType);
		}
	}
}
