namespace LicenseRegistration.Framework
{
    /// <summary>
    /// The step of the registration flow that a model service shows next.
    /// </summary>
    public enum RegistrationProcess
    {
        Agree,
        AgreementConfirmed,
        Disagree,
        BasicConfirmation,
        Registration,
        Trail,
        // The names the main program asks for: key entry is the registration view, and viewing
        // the licence type is the trial view.
        EntryLicenseKey = Registration,
        ViewLicenseType = Trail
    }
}
