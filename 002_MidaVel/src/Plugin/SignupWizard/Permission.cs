/*
 * This is a serializable consent record for one legal package; a package counts as accepted only
 * when all three flags equal 1.
 */
using System;

namespace MidaVel.Plugin.SignupWizard
{
	[Serializable]
	public class Permission
	{
		public int legal_package_id;
		public int policy;
		public int terms_conditions;
		public int consent_form;
		public int application_id;
		public Permission()
		{

		}
		public Permission(int terms, int pol, int consent)
		{
			this.policy = pol;
			this.terms_conditions = terms;
			this.consent_form = consent;
		}
	}
}
