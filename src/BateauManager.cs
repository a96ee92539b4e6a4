using Photon.Pun;
using UnityEngine;

public class BateauManager : MonoBehaviour
{
    int speed = 10;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
        // GetKey is true on every frame the key is held, so force keeps adding up.
        if(Input.GetKey(KeyCode.A))
        {
            GetComponent<Rigidbody>().AddForce(Vector3.forward * speed);
        }
    }
}
