/*
 * Moves an allied character through Wander, Chase and Attack states with a CharacterController.
 * Each frame it turns the root to the camera heading, picks the nearest Enemy-tagged object and
 * runs the current state's movement. It then adds gravity, shows one of four camera-relative
 * sprites and moves. It has no GameManager link, so unblocked ESword hits deal a fixed amount.
 * During an attack, facing comes from the offset to the target passed into HandleDirection. The
 * shield and hit-freeze flags are cleared by Invoke callbacks.
 */
using UnityEngine;

public class FriendAI : MonoBehaviour
{
    // ───────────────────────── 설정 ─────────────────────────
    [Header("Targeting")]
    public float detectRange = 15f;      // 적 탐지 거리 (Enemy 태그)
    /// <summary>
    /// Chase turns into Attack at this distance or closer, and CombatMove only returns to Chase
    /// beyond attackRange + 1, which is 3.5 units by default.
    /// </summary>
    public float attackRange = 2.5f;     // 공격 가능 거리
    /// <summary>
    /// Outside Wander this doubles as the search radius, so an enemy farther away is dropped and
    /// Chase reverts to Wander.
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
    /// A single roll picks the action; with the defaults, below 0.25 shields, 0.25 to 0.45 steps
    /// back, and the rest attacks.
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
    public GameObject frontC, backC,rightC, leftC;
    /// <summary>
    /// Set by an ESword hit; while true, Update does nothing and new hits are ignored until
    /// DamageDelay runs 0.4 s later.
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
    /// Decreases only during Attack and starts at zero, so the first combat frame acts immediately.
    /// </summary>
    float actionTimer;
    float verticalVelocity;
    bool inNear;
    GameObject player;
    /// <summary>
    /// True for 1.2 s after a shield roll, turning incoming hits into blocks.
    /// </summary>
    bool shieldOK;
    bool isAttacking;
    GameObject currentDirection;

    // ──────── 수명주기 ────────
    void Start()
    {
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
        // The root takes the camera heading, and the block effect in OnTriggerEnter spawns with
        // this rotation.
        FaceCamera();      
        // With no enemy in range the distance is infinite, which keeps Wander from chasing and
        // sends Chase back to Wander.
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
        // Horizontal speed must exceed about 0.03 units per second to change the sprite, so a
        // character standing still keeps its facing.
        if (dirVec.sqrMagnitude > 0.001f)
            HandleDirection(dirVec);

        // 최종 이동
        cc.Move(moveVec * Time.deltaTime);
    }

    // ───────────────────── 배회 ─────────────────────
    void PickWanderTarget()
    {
        // A random unit direction times a float distance from 8 to wanderRadius gives a point 8 to
        // 20 units away by default, at the current height.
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

        // Returns zero within 0.1 units of the point, so the character idles there until the next
        // pick.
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
        // Cooldown left from an earlier fight still applies when Attack is entered again.
        actionTimer -= Time.deltaTime;
        if (actionTimer > 0f)
            return Vector3.zero; // 쿨다운 중엔 제자리

        float roll = Random.value;

        // With a shield already up, a roll under defendChance falls through to step back, being
        // under the summed chances too.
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
                // Returning here skips the cooldown reset and the range check, so the next frame
                // rolls again.
                return -(currentTarget.position - transform.position).normalized * moveSpeed;
            }
        }
        else
        {
            //공격
            isAttacking = true;
            if (currentTarget != null)
            {
                // Picks the sprite facing the enemy from the offset to it.
                HandleDirection(currentTarget.position - transform.position);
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
        // Later matches overwrite earlier ones, in the order front, back, right, left.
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
        // Flattened to the ground plane; a target 5 units ahead at speed 3 yields 3 units per
        // second horizontally.
        Vector3 dir = target - transform.position;
        dir.y = 0;
        if (dir.magnitude < 0.1f) return Vector3.zero;
        return dir.normalized * speed;
    }

    void ApplyGravity(ref Vector3 move)
    {
        if (cc.isGrounded)
        {
            // A grounded character keeps a small downward speed so falls do not accumulate and
            // Move still reaches the ground.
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
        // In Wander an enemy must lie within detectRange; while chasing or fighting, the nearest
        // within disengageRange is taken. With none, currentTarget becomes null.
        float minDist = state == State.Wander ? detectRange : disengageRange;

        // Enemy 전부 검사
        foreach (var enemy   in GameObject.FindGameObjectsWithTag("Enemy"))
            TryTarget(enemy.transform,  ref nearest, ref minDist);
      
        // Only Enemy-tagged objects are candidates; on equal distances the first one found is
        // kept.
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
        // Normalizing before zeroing y can shorten the vector, but only the signs and relative
        // sizes of the dot products decide the sprite.
        dir.Normalize();
        dir.y = 0f;

        Vector3 camFwd = mainCamera.transform.forward; camFwd.y = 0; camFwd.Normalize();
        Vector3 camRt = mainCamera.transform.right; camRt.y = 0; camRt.Normalize();

        float dotFwd = Vector3.Dot(dir, camFwd);
        float dotRt = Vector3.Dot(dir, camRt);

        // Moving away from the camera shows back and moving toward it shows front; exact diagonals
        // go to the side sprites.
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

        // Blocking sets damageOnce first, so the damage branch below cannot also fire for the same
        // contact.
        if (other.gameObject.tag == "ESword" && shieldOK && !damageOnce)
        {
            damageOnce = true;
            audioSource.PlayOneShot(blockSound);
            Destroy(Instantiate(blockEffect, other.transform.position, this.transform.rotation), 0.4f);
            Invoke("DamageDelay", 0.4f);

        }
        if (other.gameObject.tag == "ESword" && !shieldOK && !damageOnce)
        {
            damageOnce = true;
            anim.SetTrigger("Damage");
            // Friends take a flat 3 per unblocked hit, with no weapon or helmet multiplier.
            GetComponent<EnemyAI.EnemyHealth>().TakeDamage(other.transform.position, other.transform.position,
               3, null, null);
            Invoke("DamageDelay", 0.4f);
        }
    }
}
