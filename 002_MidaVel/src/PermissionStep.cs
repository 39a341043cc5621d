/*
 * Shows the terms, privacy policy and consent form as three checkboxes plus a check-all box, and
 * turns the user's choices into a permission record. Setup loads the record and sets the boxes and
 * the text to show. Each box change rechecks whether Accept can be pressed. Accept and close both
 * send the record to the wizard object given to Setup, so Setup must run before either button is
 * used.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class PermissionStep : MonoBehaviour
{
    [SerializeField] private GameObject termsDescriptionObject;
    [SerializeField] private GameObject termsUpdatedDescriptionObject;
    [HideInInspector] public MidaVel.Plugin.SignupWizard.Permission permission;

    /// <summary>
    /// Always the production ID; Setup writes it into the permission record.
    /// </summary>
    public int permissionLegalPackageID
    {
        get
        {
            return PROD_LegalPackageID;
        }
    }


    /// <summary>
    /// Indexes 0, 1 and 2 stand for terms, privacy policy and consent form, so the list needs at
    /// least three entries.
    /// </summary>
    [SerializeField] private List<Toggle> toggles = new List<Toggle>();

    public int LAB_LegalPackageID;
    public int PROD_LegalPackageID;
    [SerializeField] private Toggle toggleAll;
    [HideInInspector]
    public bool needsSign;

    private MidaVel.Plugin.SignupWizard.UI_SignupWizard_UpdatedConsent consent;
    [SerializeField] private Button acceptButton;
    [SerializeField] private Button closeButton;

    private void Awake()
    {
        for (int i = 0; i < toggles.Count; i++)
        {
            toggles[i].onValueChanged.AddListener((bool b) => SetConsent());
        }
        toggleAll.onValueChanged.AddListener((bool b) => SetAllConsent(b));
        acceptButton.onClick.AddListener(AcceptConsent);

        if (closeButton)
        {
            closeButton.onClick.AddListener(() =>
            {
                CloseLoginFlowLogout();
            });
        }
    }

    public void Setup(MidaVel.Plugin.SignupWizard.UI_SignupWizard_UpdatedConsent consentSignup, MidaVel.Plugin.SignupWizard.Permission perm,bool updated)
    {
        consent = consentSignup;
        permission.legal_package_id = permissionLegalPackageID;
        permission.terms_conditions = perm.terms_conditions;
        permission.policy = perm.policy;
        permission.consent_form = perm.consent_form;

        termsDescriptionObject.SetActive(!updated);
        termsUpdatedDescriptionObject.SetActive(updated);

        // Only a flag of exactly 1 checks its box; -1 or 0 leaves it unchecked.
        toggles[0].isOn = permission.terms_conditions == 1 ? true : false;
        toggles[1].isOn = permission.policy == 1 ? true : false;
        toggles[2].isOn = permission.consent_form == 1 ? true : false;

        SetNeedSign();

        toggleAll.isOn = !toggles.Exists(t => !t.isOn);
        if (acceptButton != null)
            acceptButton.interactable = false;
        SetConsent();
    }

    public void Activate()
    {
        gameObject.SetActive(true);
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }

    private void SetConsent()
    {

        bool b = true;
        // Only the first three boxes decide Accept; the check-all box below follows the whole
        // list.
        for (int i = 0; i < 3; i++)
        {
            if (!toggles[i].isOn)
            {
                b = false;
            }
        }
        toggleAll.isOn = !toggles.Exists(t => !t.isOn);
        acceptButton.interactable = b;
    }

    private void SetAllConsent(bool b)
    {
        bool allOn = true;
        for (int i = 0; i < toggles.Count; i++)
        {
            if (!toggles[i].isOn)
            {
                allOn = false;
            }
        }

        if (b)
        {
            for (int i = 0; i < toggles.Count; i++)
            {
                toggles[i].isOn = true;
            }

        }
        else
        {
            // A cleared check-all box unchecks everything only if every item was still on. When a
            // single item is unchecked, SetConsent clears the check-all box, but the others are
            // then not all on, so they stay checked.
            if (allOn)
            {
                for (int i = 0; i < toggles.Count; i++)
                {
                    toggles[i].isOn = false;
                }
            }
        }
    }

    private void SetNeedSign()
    {
        if (permission.terms_conditions != 1 || permission.policy != 1 || permission.consent_form != 1)
        {
            needsSign = true;
        }
        else
        {
            needsSign = false;
        }
    }
    void AcceptConsent()
    {
        // A checked box becomes 1 and an unchecked one -1.
        permission.terms_conditions = toggles[0].isOn ? 1 : -1;
        permission.policy = toggles[1].isOn ? 1 : -1;
        permission.consent_form = toggles[2].isOn ? 1 : -1;
        permission.application_id = MidaVel.Plugin.Backend.PVSettings.Instance.ApplicationID;
        SetNeedSign();
        consent.AcceptConsent(permission);
    }


    public void CloseLoginFlowLogout()
    {
        // Unchecking first makes the report carry -1 for all three before logout.
        toggles.ForEach(toggle => toggle.isOn = false);
        AcceptConsent();
        consent.CloseLoginFlowLogout();
    }
}
