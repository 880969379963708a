/*
 * Empty component with no behaviour; its Start method has no body.
 */
using UnityEngine;

public class O_Creator : MonoBehaviour
{

  void Start()
  {

  }

}
