/*
 * Makes a hero sprite lunge toward the local origin and back on a repeating timer. At the far end
 * it triggers the attack animation, shows the effect and updates the boss info through the Main
 * instance.
 */
using UnityEngine;

public class HeroAttack : MonoBehaviour {
    Animator anim;
    Vector3 startPos;
    Vector3 endPos;

    bool moveTo;
    bool moveBack;

    public float delay;
    public float interval;

    void Start() {
        startPos = transform.localPosition;
        transform.localPosition = startPos;

        // endPos lies 2 units from the start toward the local origin. A start of (3,4,0) gives the
        // direction (-0.6,-0.8,0) and an endPos of (1.8,2.4,0).
        Vector3 direction = (Vector3.zero - startPos).normalized;
        endPos = startPos + 2 * direction;

        anim = GetComponent<Animator>();
        if (anim != null) {
            InvokeRepeating("Attack", delay, interval);
        }
    }

    void OnDisable() {
        transform.localPosition = startPos;
        // The component destroys itself when disabled, so Main.ResetHeroAttack adds a new one each
        // time the heroes are shown again.
        Destroy(this);
    }

    void Attack() {
        moveTo = true;
    }

    void MoveBack() {
        moveBack = true;
    }

    void Update() {
        if (moveTo) {
            // Moves at most 0.2 units per frame, so the speed depends on the frame rate.
            // MoveTowards returns the target exactly once it is within a step, which lets the
            // equality check succeed.
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, endPos, 0.2f);
            if (transform.localPosition == endPos) {
                moveTo = false;
                anim.SetTrigger("Attack");
                // Assumes that the shared GameLogic is a Main; otherwise Instance<Main> returns
                // null.
                var main = GameLogic.Instance<Main>();
                main.ShowFx(true);
                main.mainPanel.UpdateBossInfo(true);
                Invoke("MoveBack", 0.4f);
            }
        }

        if (moveBack) {
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, startPos, 0.2f);
            if (transform.localPosition == startPos) {
                GameLogic.Instance<Main>().ShowFx(false);
                moveBack = false;
            }
        }
    }
}
