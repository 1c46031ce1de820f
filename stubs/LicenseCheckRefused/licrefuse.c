/* Stands in for the licence check libraries RMSLicManage.dll and LKC.dll, for tests only.
 * It always refuses: no licence, no trial can be started, no key is accepted. */

/* RMSLicManage: a negative status means no licence. */
int lic_GetLicenseStatus(void) { return -1; }

/* Anything but 1 means the trial was not activated. */
int lic_ActivateTrialLicense(void) { return 0; }

/* LKC: 0 is none of LKC_S_OK, LKC_S_PURCHASED, LKC_S_EVALUATION. */
static char programMode;
void LKC_Initiate(char mode) { programMode = mode; }
int LKC_Check(void) { return 0; }
int LKC_Register(const void *key) { (void)key; return 0; }
int LKC_UnRegister(void) { return 0; }
int LKC_Start(void) { return 0; }
