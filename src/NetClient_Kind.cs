/*
 * Enums that name item numbers in each command's kind combo; values follow the combo order, and
 * explicit values or aliases skip or share positions.
 */
namespace MILANOR
{
    // 命令種別コンボの項目番号（Create_Combo の並び順＝Para の第１項目）
    enum N_if_Kind { lx, s_lx, on, s_on, siturei, timer, s_timer, hantei, s_Onshitu = siturei }
    /// <summary>
    /// s_Onshitu equals s_on (3), so both names select the same entry.
    /// </summary>
    enum N_wait_Kind { lx, s_lx, on, s_on, timer, s_Onshitu = s_on }
    enum N_prog_IP_Kind { s_Uchi }
    enum N_m_loop_s_Kind { loop, r_shuryo }
    enum N_m_message_s_Kind { onkai_temp, onkai_shup }
    enum N_m_message_ip_s_Kind { all = 2 }
    enum N_m_pass_Kind { p_setting, touroku, jyushin_on }
    enum N_m_font_s_Kind { font_size, font_color, disp_color, back_color }
    enum N_m_wait_Kind { timer, r_rotary, r_touch, r_change, r_kyori, r_shuryo }
    /// <summary>
    /// run_min = 4 skips 2 and 3, so run_hour is 5 and jyushin is 10.
    /// </summary>
    enum N_m_if_Kind { touchpanel, time, run_min = 4, run_hour, chou_on, toui, shaker, buzzer, jyushin }
    enum N_m_s_if_Kind { time = 1 }
    enum N_m_r_if_Kind { time = 1, my_ip = 6, it_ip }
}
