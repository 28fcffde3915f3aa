/*
 * Holds serializable signing options: whether signing is automatic, plus a provisioning profile's
 * UUID and its name, each editable in the Inspector.
 */
using UnityEngine;

namespace Daltara.Stickers
{
    [System.Serializable]
    public class SigningSettings
    {
        public bool AutomaticSigning;

        [Tooltip("The UUID of the provisioning profile")]
        public string ProvisioningProfile;

        [Tooltip("The name of the provisioning profile")]
        public string ProvisioningProfileSpecifier;
    }
}
