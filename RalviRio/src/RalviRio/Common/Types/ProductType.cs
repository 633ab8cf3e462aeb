/*
 * Lists the editions from which MSEnv.GetFullAppName picks the product name.
 */
namespace RalviRio.Common.Types
{
	public enum ProductType
	{
		Server,
		ServiceProviderEdition,
		ProfessionalEdition
	}
}
