/*
 * Names the three gateway requests a URL can be built for.
 */
namespace InterconectadosLib
{
	enum GatewayAction
	{
		GetCredits,
		GetStatus,
		SendMessage,
	}
}
