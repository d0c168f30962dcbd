namespace MILANOR
{
    /// <summary>
    /// 製品の設定値。
    /// </summary>
    public static class MyConst
    {
        // 1:製品版 2:サンプル版
        public static readonly int product_Mode = 1;
        // USB機器（センサー）を使うモード
        public static readonly bool aurora_Mode = false;
        // true:コマンドを置いた時に設定画面（Net_Para）を開く  false:画面横のパネルで設定する
        public static readonly bool submenu_Mode = false;
    }
}
