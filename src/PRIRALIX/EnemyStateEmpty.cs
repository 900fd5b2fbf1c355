/*
 * An enemy state that only sets its name; setup does nothing.
 */
namespace PRIRALIX
{
	public class EnemyStateEmpty : FSMEnemyState
	{
		private const string	mk_sState				= "EnemyEmpty";

		protected override void SetupStateType()
		{
			m_sState = mk_sState;
		}

		protected override void SetupStateInternal()
		{
		}
	}
}
