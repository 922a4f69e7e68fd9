/*
 * Moves one character through Wander, Chase and Attack states each frame with a
 * CharacterController, while one of four camera-relative sprites shows its facing. Update
 * refreshes weapon and helmet multipliers from GameManager and returns early while EnemyHealth
 * reports a kill or a hit freeze is active. Otherwise it turns the root to the camera heading and
 * picks the nearest Player- or Friend-tagged target. It then adds gravity to the state's velocity,
 * picks a sprite and moves. Shield, attack and hit flags are set in one place and cleared later by
 * Invoke callbacks.
 */
using UnityEngine;

public class EnemyAI2 : MonoBehaviour
{
    // ───────────────────────── 설정 ─────────────────────────
    [Header("Targeting")]
    public float detectRange = 15f;      // 적 탐지 거리 (Player · Friend 태그)
    /// <summary>
    /// Chase switches to Attack at this distance or closer, but CombatMove only returns to Chase
    /// beyond attackRange + 1, which is 3.5 units with the defaults, so small drifts keep the fight
    /// going.
    /// </summary>
    public float attackRange = 2.5f;     // 공격 가능 거리
    /// <summary>
    /// Outside Wander this is also the search radius in UpdateTarget, so a target farther away is
    /// dropped and Chase falls back to Wander.
    /// </summary>
    public float disengageRange = 18f;   // 추적 포기 거리

    [Header("Movement")]
    public float moveSpeed = 3f;         // 일반 이동
    public float chaseSpeed = 4f;        // 추적 이동

    [Header("Wander")]
    public float wanderRadius = 20f;     // 배회 반경
    public float wanderInterval = 4f;    // 목표 재탐색 주기

    [Header("Action")]
    public float attackCooldown = 2f;    // 연속 행동 차단
    /// <summary>
    /// One roll picks the action; with the defaults, a roll below 0.25 raises the shield, 0.25 to
    /// 0.45 steps back, and the rest attacks.
    /// </summary>
    public float defendChance = 0.25f;   // 방어 확률
    public float stepBackChance = 0.2f;  // 후퇴 확률

    [Header("Gravity")] public float gravity = -9.8f;
    [Header("Sprites")] public GameObject front, back, left, right;
    public AudioSource footAudio;
    public AudioClip footSound;
    public AudioClip attackSound;
    public AudioClip blockSound;
    public GameObject blockEffect;
    public GameObject frontC, backC, rightC, leftC;
    /// <summary>
    /// Set by a sword hit; while it is true, Update skips all movement and further hits are ignored
    /// until DamageDelay clears it 0.4 s later.
    /// </summary>
    bool damageOnce;
    AudioSource audioSource;
    // ──────── 상태 ────────
    enum State { Wander, Chase, Attack }
    State state = State.Wander;

    CharacterController cc;
    Animator anim;
    Camera mainCamera;

    Transform currentTarget;
    Vector3 wanderTarget;
    float wanderTimer;
    /// <summary>
    /// Counts down only while in Attack and starts at zero, so the first Attack frame acts at once.
    /// </summary>
    float actionTimer;
    float verticalVelocity;
    bool inNear;
    GameObject player;
    /// <summary>
    /// True for 1.2 s after a shield roll, during which a sword hit plays the block instead of
    /// dealing damage.
    /// </summary>
    bool shieldOK;
    /// <summary>
    /// True for 0.2 s after an attack roll, during which HandleDirection faces the target rather
    /// than the move direction.
    /// </summary>
    bool isAttacking;
    GameObject currentDirection;

    float weaponStatus;
    float helmetStatus;
    GameObject gameManager;        
    GameManager manager;  
    // ──────── 수명주기 ────────
    void Start()
    {
        gameManager = GameObject.Find("GameManager");
        manager = gameManager.GetComponent<GameManager>();
        frontC.SetActive(false);
        backC.SetActive(false);
        leftC.SetActive(false);
        rightC.SetActive(false);
        mainCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        audioSource = GetComponent<AudioSource>();
        cc = GetComponent<CharacterController>();
        anim = GetComponent<Animator>();
        PickWanderTarget();
    }

    void Update()
    {
        weaponStatus = manager.WeaponStatus();
        helmetStatus = manager.HelmetStatus();
        player = GameObject.FindGameObjectWithTag("Player");
        if (Vector3.Distance(player.transform.position, this.transform.position) < 30)
        {
            inNear = true;
        }
        else
        {
            inNear = false;
        }
        if (GetComponent<EnemyAI.EnemyHealth>().KillOnce())
        {           
            return;
        }
        if (damageOnce)
        {
            return;
        }
       // Turning the root to the camera heading first is what lets FaceTarget read camera-relative
       // sides from transform.right and transform.forward.
       FaceCamera();      
        // UpdateTarget runs before the distance is taken; with no target the distance is infinite,
        // so Wander cannot start a chase and Chase falls back to Wander.
        UpdateTarget();

        // 대상까지의 거리
        float dist = currentTarget ? Vector3.Distance(transform.position, currentTarget.position) : Mathf.Infinity;

        Vector3 moveVec = Vector3.zero;

        switch (state)
        {
            // ──────────── Wander ────────────
            case State.Wander:
                moveVec = WanderMove();

                if (currentTarget && dist < detectRange)
                    state = State.Chase;
                break;

            // ──────────── Chase ────────────
            case State.Chase:
                moveVec = ChaseMove();

                if (dist <= attackRange)
                    state = State.Attack;
                else if (!currentTarget || dist > disengageRange)
                    state = State.Wander;
                break;

            // ──────────── Attack & Defend ────────────
            case State.Attack:
                
                moveVec = CombatMove(dist);
                break;
        }
        //중력
        ApplyGravity(ref moveVec);

      
        // ────── 방향 적용 (수평 기준) ──────
        Vector3 dirVec = new Vector3(moveVec.x, 0, moveVec.z);
        // Only horizontal speed above about 0.03 units per second changes the sprite, so a
        // character standing still keeps its last facing.
        if (dirVec.sqrMagnitude > 0.001f)
            HandleDirection(dirVec);

        // 최종 이동
        cc.Move(moveVec * Time.deltaTime);
    }

    // ───────────────────── 배회 ─────────────────────
    void PickWanderTarget()
    {
        // The direction is a random unit vector and the distance a float between 8 and
        // wanderRadius, so with the defaults the point lies 8 to 20 units away at the current
        // height.
        Vector2 rand = Random.insideUnitCircle.normalized * Random.Range(8, wanderRadius);
        wanderTarget = new Vector3(transform.position.x + rand.x,
                                      transform.position.y,
                                      transform.position.z + rand.y);
        wanderTimer = 0f;
    }

    Vector3 WanderMove()
    {
        anim.SetInteger("State", 3);
        wanderTimer += Time.deltaTime;
        if (wanderTimer >= wanderInterval)
            PickWanderTarget();

        // MoveDir gives zero within 0.1 units, so the character waits at the point until the timer
        // picks another.
        return MoveDir(wanderTarget, moveSpeed);
    }

    // ───────────────────── 추적 ─────────────────────
    Vector3 ChaseMove()
    {
        anim.SetInteger("State", 3);
        
        if (currentTarget == null)
            return MoveDir(transform.position, 0f); // 현재 제자리 정지

        return MoveDir(currentTarget.position, chaseSpeed);

    }

    // ───────────────────── 공격·방어 연속 행동 ─────────────────────
    public void AttackDelay()
    {
        isAttacking = false;
    }
    Vector3 CombatMove(float dist)
    {
        // 연속 행동 간격 체크
        anim.SetInteger("State", 0);
        // Time spent in other states does not count down, so re-entering Attack waits out any
        // cooldown left from the last action.
        actionTimer -= Time.deltaTime;
        if (actionTimer > 0f)
            return Vector3.zero; // 쿨다운 중엔 제자리

        float roll = Random.value;

        // If a shield is already up, a roll below defendChance lands in the step-back branch
        // instead, since it is also below the summed chances.
        if (roll < defendChance && !shieldOK)
        {
            //방패
            
            shieldOK = true;
            anim.SetInteger("State", shieldOK ? 10 : 0);
            
            Invoke("ShieldE", 1.2f);
        }
        else if (roll < defendChance + stepBackChance)
        {
          
            // 후퇴
            if (currentTarget != null)
            {
                // Backs away at moveSpeed; returning here skips the cooldown reset and the range
                // check, so the next frame rolls again.
                return -(currentTarget.position - transform.position).normalized * moveSpeed;
            }
        }
        else
        {
            //공격
            isAttacking = true;
            if (currentTarget != null)
            {
                // isAttacking is set and a target exists, so HandleDirection passes straight to
                // FaceTarget, which reads currentTarget itself; the argument does not change the
                // result.
                HandleDirection(currentTarget.position);
            }
            anim.SetTrigger("Slash1H");
            Invoke("AttackDelay", 0.20f);            
            // 공격은 제자리 유지 (foot-spacing)
        }

        // 한 번 행동하면 잠시 대기 → 연타 방지
        actionTimer = attackCooldown;

        // 목표가 너무 멀어졌으면 다시 추적으로
        if (dist > attackRange + 1f)
            state = State.Chase;

        return Vector3.zero;
    }
    public void ShieldE()
    {
        shieldOK = false;
    }
    public void BoxOn()
    {
        // Checks run front, back, right, left, and each match overwrites the previous one, so if
        // several sprites were active the last one wins.
        if (front.activeSelf == true)
        {
            frontC.SetActive(true);
            backC.SetActive(false);
            leftC.SetActive(false);
            rightC.SetActive(false);
        }
        if (back.activeSelf == true)
        {
            frontC.SetActive(false);
            backC.SetActive(true);
            leftC.SetActive(false);
            rightC.SetActive(false);

        }
        if (right.activeSelf == true)
        {
            frontC.SetActive(false);
            backC.SetActive(false);
            leftC.SetActive(false);
            rightC.SetActive(true);
        }
        if (left.activeSelf == true)
        {
            frontC.SetActive(false);
            backC.SetActive(false);
            leftC.SetActive(true);
            rightC.SetActive(false);
        }
    }
    public void BoxOff()
    {
        frontC.SetActive(false);
        backC.SetActive(false);
        leftC.SetActive(false);
        rightC.SetActive(false);
    }
    public void DamageDelay()
    {
        damageOnce = false;
    }
    public void FootP()
    {
        if (!inNear)
        {
            return;
        }
        footAudio.PlayOneShot(footSound);
    }
    public void SwordP()
    {
        if (!inNear)
        {
            return;
        }
        audioSource.PlayOneShot(attackSound);
    }

    // ───────────────────── 공통 이동/중력 ─────────────────────
    Vector3 MoveDir(Vector3 target, float speed)
    {
        // The direction is flattened to the ground plane; for a target 5 units ahead at speed 3,
        // the result is a 3 units per second horizontal velocity.
        Vector3 dir = target - transform.position;
        dir.y = 0;
        if (dir.magnitude < 0.1f) return Vector3.zero;
        return dir.normalized * speed;
    }

    void ApplyGravity(ref Vector3 move)
    {
        if (cc.isGrounded)
        {
            // While grounded, any downward velocity is reset to -2, so falling speed does not
            // build up and the next Move keeps pressing into the ground.
            if (verticalVelocity < 0) verticalVelocity = -2f;
        }
        else
        {
            verticalVelocity += gravity * Time.deltaTime;
        }
        move.y = verticalVelocity;
    }

    // ───────────────────── 타깃 선택 ─────────────────────
    void UpdateTarget()
    {
        Transform nearest = null;
        // In Wander a target must lie within detectRange; while chasing or fighting, the nearest
        // within disengageRange is taken. With none, currentTarget is null.
        float minDist = state == State.Wander ? detectRange : disengageRange;

        // Player & Friend 전부 검사
        foreach (var p in GameObject.FindGameObjectsWithTag("Player"))
            TryTarget(p.transform, ref nearest, ref minDist);
        foreach (var friend in GameObject.FindGameObjectsWithTag("Friend"))
            TryTarget(friend.transform, ref nearest, ref minDist);

        currentTarget = nearest;
    }
    void TryTarget(Transform t, ref Transform nearest, ref float minDist)
    {
        float d = Vector3.Distance(transform.position, t.position);
        if (d < minDist)
        {
            minDist = d;
            nearest = t;
        }
    }
    void HandleDirection(Vector3 dir)
    {
        // Normalizing before dropping y leaves a shorter flat vector when dir has height, but only
        // the relative size and sign of the two dot products matter.
        dir.Normalize();
        dir.y = 0f;

        Vector3 camFwd = mainCamera.transform.forward; camFwd.y = 0; camFwd.Normalize();
        Vector3 camRt = mainCamera.transform.right; camRt.y = 0; camRt.Normalize();

        float dotFwd = Vector3.Dot(dir, camFwd);
        float dotRt = Vector3.Dot(dir, camRt);

        // While attacking (with a target left), facing follows the direction to the target
        // instead of the movement direction.
        if (isAttacking && currentTarget)
        {
            FaceTarget(currentTarget.position);
            return;
        }

        // On an exact diagonal the side sprites win; moving away from the camera shows back, and
        // moving toward it shows front.
        if (Mathf.Abs(dotFwd) > Mathf.Abs(dotRt))
        {
            // ↑ ↓ 신호에서 +Z는 앞(back 스프라이트라면 기존 반대 매핑 유지)
            currentDirection = dotFwd > 0 ? back : front;
        }
        else
        {
            // ← → 신호에서 +X는 오른쪽
           
            currentDirection = dotRt > 0 ? right : left;
        }

        // 활성-비활성
        SetDirection(currentDirection);
    }
    void FaceTarget(Vector3 targetPos)
    {
        Vector3 toTarget = targetPos - transform.position;
        toTarget.y = 0f;
        // Camera-relative, as in HandleDirection: FaceCamera turns the root to the camera heading.
        float x = Vector3.Dot(toTarget, transform.right), z = Vector3.Dot(toTarget, transform.forward);

        // 지배적 축 기반 2D 스프라이트 방향 동기화
        if (Mathf.Abs(x) > Mathf.Abs(z))
        {
            currentDirection = x > 0 ? right : left;
        }
        else
        {
            currentDirection = z > 0 ? back : front;
        }

        SetDirection(currentDirection);
    }
    void SetDirection(GameObject active)
    {
        front.SetActive(false);
        back.SetActive(false);
        left.SetActive(false);
        right.SetActive(false);
        active.SetActive(true);
    }
    void FaceCamera()
    {

        // ────────── 카메라 방향 계산 ──────────
        // 1) 카메라가 바라보는 수평 방향(XZ 투영·정규화)
        Vector3 camForward = mainCamera.transform.forward;   
        camForward.y = 0f;                                    
       

        this.transform.forward = camForward;                
    }
    void OnTriggerEnter(Collider other)
    {

        // The first branch sets damageOnce, so one contact never both blocks and damages; the
        // block effect spawns at the sword and is destroyed after 0.4 s.
        if (other.gameObject.tag == "PSword" && shieldOK && !damageOnce)
        {
            damageOnce = true;
            audioSource.PlayOneShot(blockSound);
            Destroy(Instantiate(blockEffect, other.transform.position, this.transform.rotation), 0.4f);
            Invoke("DamageDelay", 0.4f);

        }
        if (other.gameObject.tag == "PSword" && !shieldOK && !damageOnce)
        {
            damageOnce = true;
            anim.SetTrigger("Damage");
            // A helmet status of zero means no multiplier: weapon 2 with helmet 1.5 deals (3 + 2)
            // × 1.5 = 7.5, and with helmet 0 it deals 5.
            if (helmetStatus != 0)
            {
                GetComponent<EnemyAI.EnemyHealth>().TakeDamage(other.transform.position, other.transform.position,
               (3 + weaponStatus) * helmetStatus, null, null);
            }
            else
            {
                GetComponent<EnemyAI.EnemyHealth>().TakeDamage(other.transform.position, other.transform.position,
               (3 + weaponStatus), null, null);
            }          
       
            Invoke("DamageDelay", 0.4f);
        }
    }
}
