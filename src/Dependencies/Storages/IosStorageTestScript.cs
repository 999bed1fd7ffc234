/*
 * On Start, toggles two CloudStorage entries. A key that exists is read, logged and deleted; a key
 * that is missing is written. Successive runs therefore alternate between setting and removing
 * each value.
 */
using UnityEngine;

namespace Assets.Dependencies.Storages
{
    public class IosStorageTestScript : MonoBehaviour
    {
        #region Private

        private void Start()
        {
            Debug.Log("Hello");

            // The float and string keys are checked independently, so one can be set while the
            // other is removed in the same run.
            if (CloudStorage.IsExist("FLOAT_KEY"))
            {
                Debug.Log("Float:" + CloudStorage.GetFloat("FLOAT_KEY"));
                CloudStorage.DeleteKey("FLOAT_KEY");
                Debug.Log("Remove float");
            }
            else
            {
                Debug.Log("Set float");
                // On the next run this value is found, logged and then deleted.
                CloudStorage.SetFloat("FLOAT_KEY", 15.123f);
            }

            if (CloudStorage.IsExist("STRING_KEY"))
            {
                Debug.Log("String:" + CloudStorage.GetString("STRING_KEY"));
                CloudStorage.DeleteKey("STRING_KEY");
                Debug.Log("Remove string");
            }
            else
            {
                Debug.Log("Set string");
                CloudStorage.SetString("STRING_KEY", "New string");
            }

            Debug.Log("End");
        }

        #endregion
    }
}
