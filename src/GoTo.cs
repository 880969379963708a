/*
 * Loads targetScene when the object starts if goOnStart is set, either at once or in the
 * background with the loaded scene held hidden for loadSec seconds.
 */
using UnityEngine;
using System.Collections;

public class GoTo : MonoBehaviour {

  public string targetScene;
  public bool goOnStart = true;
  public bool isAsync;
  public float loadSec;

  AsyncOperation async;

  private void Start()
  {
    if(goOnStart)
    {
      if (isAsync)
        StartCoroutine(loadSceneAsync());
      else
        Application.LoadLevel(targetScene);
    }
  }

  IEnumerator loadSceneAsync()
  {
    async = Application.LoadLevelAsync(targetScene);
    async.allowSceneActivation = false; //true면 이미 씬이 불러와진 것에 대해서 보여주기만 함

    // Exactly 0 shows the scene as soon as it loads; 1.5 holds it back a further 1.5 seconds.
    if (!loadSec.Equals(0f))
    {
      yield return new WaitForSeconds(loadSec);
      async.allowSceneActivation = true;
    }

    else
    {
      async.allowSceneActivation = true;
    }
  }

}
