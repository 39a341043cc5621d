/*
 * Drives the consent step shown when terms may have changed. It asks the controller for the
 * permissions to re-sign, sets up the PermissionStep matching each one, and then shows the first
 * step that still needs a signature. Each acceptance goes to the controller and the check runs
 * again. When no step needs signing, the controller is told that all consent is done.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MidaVel.Plugin.SignupWizard
{
	public class UI_SignupWizard_UpdatedConsent : UI_SignupWizardStep
	{
        [SerializeField] List<PermissionStep> permissionSteps = new List<PermissionStep>();
        [SerializeField] GameObject UILayer;

        public override void OnOpened()
        {
            // The UI layer stays hidden until the controller's callback arrives.
            if (UILayer)
                UILayer.SetActive(false);
            
            controller.CheckIfTermsUpdatedOrClose( delegate( bool updated, Permission[] permissions) {
                if (UILayer)
                    UILayer.SetActive(true);
                
                if( permissions != null && permissions.Length > 0 )
                {
                    foreach( var p in permissions )
                    {
                        // Steps are matched by legal package id; a permission with no matching
                        // step is logged and skipped.
                        if( permissionSteps.Exists(x => x.permissionLegalPackageID == p.legal_package_id ) )
                        {
                            permissionSteps.Find( x=> x.permissionLegalPackageID == p.legal_package_id ).Setup( this, p, updated );
                        }
                        else
                        {
                            PVLog.LogError( "Permission " + p.legal_package_id + " doesn't exist in signup flow. has to continue without it" );
                        }
                    }
                }
                else
                {
                    // With no permission list, every step is set up with a Permission built from
                    // (0,0,0) and the updated flag.
                    foreach( var p in permissionSteps )
                    {
                        p.Setup( this, new Permission(0,0,0), updated );
                    }
                }
                CheckIfPermsNeedSigning();
            });
        }

        void CheckIfPermsNeedSigning()
        {
            // At most one step is active at a time, the first with needsSign set; all others are
            // deactivated.
            if( permissionSteps.Exists( x=> x.needsSign == true ) )
            {
                int indexToActivate = permissionSteps.FindIndex( x=> x.needsSign == true);
                for( int i = 0; i < permissionSteps.Count; i++ )
                {
                    if( i == indexToActivate )
                    {
                        permissionSteps[i].Activate();
                    }
                    else
                    {
                        permissionSteps[i].Deactivate();
                    }
                }
            }
            else
            {
                AllConsentDone();
            }
        }

        // called by permissionSteps
        public void AcceptConsent( Permission permission )
        {
            // The controller is told first, and then the steps' needsSign flags as they now stand
            // decide what is shown next.
            controller.AcceptNewConsent( permission );
            CheckIfPermsNeedSigning();
        }

        public void AllConsentDone()
        {
            controller.AcceptedAllConsent();
        }

        public void CloseLoginFlowLogout()
        {
            controller.CloseLoginFlowAbort();
        }

        public override void ShowError( SignupController.ErrorCode errorCode )
        {
            Debug.Log( "Error: " + errorCode );
        }
	}
}
