/*
 * Choices for how a query is evaluated; Default equals Reevaluate.
 */
namespace DLibCommon.Query
{
	public enum EvaluationPolicy
	{
		Reevaluate,
		EvaluateOnce,
		Isolated,
		Default = Reevaluate
	}
}
