/*
 * This is a Windows Forms dialog that edits a Settings object. The constructor copies the saved
 * values into controls, builds groups for free and restricted time windows, a use/lock cycle, idle
 * shutdown and a password change, and wires their events. Typed times are normalized by
 * TryNormalizeTime, and a new window is checked by HasOverlap against its own list before a row is
 * created. LayoutAll places every control at fixed coordinates whenever the content panel resizes
 * and when the form is first shown. The protection switch writes through at once, while all other
 * fields are copied back only in SaveAndClose, which then returns OK.
 */
using System.Linq;
namespace HomelandKidsPC;

internal sealed class SettingsForm : Form
{
    /// <summary>
    /// Result starts as the object passed in, and SaveAndClose writes into that same instance, so
    /// the caller's Settings is changed in place rather than replaced.
    /// </summary>
    public Settings Result { get; private set; }
    /// <summary>
    /// Trimmed, so it is empty when the box is blank or holds only spaces.
    /// </summary>
    public string NewPassword => newPassword.Text.Trim();

    private readonly Panel content = new Panel{Dock=DockStyle.Fill,AutoScroll=true};
    private readonly Panel footer = new Panel{Dock=DockStyle.Bottom,Height=48};
    private readonly Panel topBar = new Panel{Dock=DockStyle.Top,Height=50,Padding=new Padding(12,5,12,5)};
    private readonly Label protectionLabel = new Label{Text="BẢO VỆ HỆ THỐNG",AutoSize=true,TextAlign=ContentAlignment.MiddleLeft};
    private readonly CheckBox protectionSwitch = new CheckBox{Appearance=Appearance.Button,AutoSize=false,TextAlign=ContentAlignment.MiddleCenter,Width=190,Height=34,Anchor=AnchorStyles.Top|AnchorStyles.Right,Font=new Font(SystemFonts.MessageBoxFont!,FontStyle.Bold)};
    private readonly Button saveButton = new Button{Text="Lưu cài đặt",Dock=DockStyle.Fill};
    private readonly GroupBox freeGroup = new GroupBox{Text="KHUNG GIỜ KHÔNG HẠN CHẾ",Font=new Font(SystemFonts.DefaultFont,FontStyle.Bold)};
    private readonly GroupBox restrictedGroup = new GroupBox{Text="KHUNG GIỜ HẠN CHẾ",Font=new Font(SystemFonts.DefaultFont,FontStyle.Bold)};
    private readonly TextBox freeStartInput = new TextBox{MaxLength=5}, freeEndInput = new TextBox{MaxLength=5}, restrictedStartInput = new TextBox{MaxLength=5}, restrictedEndInput = new TextBox{MaxLength=5};
    private readonly Button addFreeButton = new Button{Text="＋ Thêm"}, addRestrictedButton = new Button{Text="＋ Thêm"};
    /// <summary>
    /// Each entry pairs a window with its row panel, so deleting a row removes exactly its window;
    /// the list order is the order that gets saved.
    /// </summary>
    private readonly List<(TimeWindow Window, Panel Row)> freeItems = new();
    private readonly List<(TimeWindow Window, Panel Row)> restrictedItems = new();
    private readonly GroupBox cycleGroup = new GroupBox{Text="THỜI GIAN SỬ DỤNG VÀ KHÓA",Font=new Font(SystemFonts.DefaultFont,FontStyle.Bold)};
    private readonly CheckBox useCycle = new CheckBox{Text="Bật giới hạn thời gian sử dụng / thời gian khóa",AutoSize=true};
    private readonly Label useLabel = new Label{Text="Thời gian sử dụng (phút)",AutoSize=false}, lockLabel = new Label{Text="Thời gian khóa (phút)",AutoSize=false};
    private readonly NumericUpDown use = new NumericUpDown{Minimum=1,Maximum=1440,Value=30}, locked = new NumericUpDown{Minimum=1,Maximum=1440,Value=15};
    private readonly GroupBox idleGroup = new GroupBox{Text="TỰ ĐỘNG TẮT MÁY",Font=new Font(SystemFonts.DefaultFont,FontStyle.Bold)};
    private readonly CheckBox idleEnabled = new CheckBox{Text="Bật tự động tắt máy khi không thao tác",AutoSize=true};
    private readonly Label idleLabel = new Label{Text="Số phút:",AutoSize=false};
    private readonly NumericUpDown idle = new NumericUpDown{Minimum=1,Maximum=1440,Value=30};
    private readonly GroupBox passwordGroup = new GroupBox{Text="MẬT KHẨU",Font=new Font(SystemFonts.DefaultFont,FontStyle.Bold)};
    private readonly Label newPasswordLabel = new Label{Text="Mật khẩu mới (để trống nếu không đổi)",AutoSize=false}, confirmPasswordLabel = new Label{Text="Xác nhận mật khẩu mới",AutoSize=false};
    private readonly TextBox newPassword = new TextBox{UseSystemPasswordChar=true}, confirmPassword = new TextBox{UseSystemPasswordChar=true};
    public SettingsForm(Settings source, Action<bool> onProtectionChanged)
    {
        Result = source;
        Text = "Cài đặt HOMELAND KIDS PC";
        StartPosition = FormStartPosition.CenterScreen;
        FormBorderStyle = FormBorderStyle.Sizable;
        MaximizeBox = true; MinimizeBox = false;
        var work = Screen.PrimaryScreen?.WorkingArea ?? new Rectangle(0,0,1280,800);
        // Working area minus 80, clamped to 900–1040 wide and 600–780 high. For example, width
        // 1280 gives 1200 and is capped to 1040, while width 900 gives 820 and is raised to 900. A
        // 1280x800 area is assumed when there is no primary screen.
        ClientSize = new(Math.Min(1040, Math.Max(900, work.Width - 80)), Math.Min(780, Math.Max(600, work.Height - 80)));
        MinimumSize = new(900, 600);
        AutoScaleMode=AutoScaleMode.None;
        useCycle.Checked = source.UseCycleEnabled;
        // Source values are clamped to the 1–1440 range first, because assigning a NumericUpDown a
        // Value outside Minimum/Maximum throws.
        use.Value = Math.Min(Math.Max(source.UseMinutes, 1), 1440);
        locked.Value = Math.Min(Math.Max(source.LockMinutes, 1), 1440);
        idleEnabled.Checked = source.IdleShutdownEnabled;
        idle.Value = Math.Min(Math.Max(source.IdleShutdownMinutes, 1), 1440);
        // Docked controls are laid out in reverse order of addition, so adding the Fill panel
        // first lets the top bar and footer claim their edges before it takes the rest.
        Controls.Add(content);
        Controls.Add(footer);
        Controls.Add(topBar);
        topBar.Controls.Add(protectionLabel);
        topBar.Controls.Add(protectionSwitch);
        protectionLabel.Location=new(12,16);
        protectionLabel.Font=new(SystemFonts.MessageBoxFont!,FontStyle.Bold);
        protectionSwitch.Location=new(ClientSize.Width-protectionSwitch.Width-16,7);
        // Set before the CheckedChanged handler is attached below, so loading the initial state
        // does not trigger the callback.
        protectionSwitch.Checked=source.ProtectionEnabled;
        UpdateProtectionSwitchVisual();
        // The toggle writes to source and notifies the caller immediately, independent of the save
        // button, so closing without saving does not undo it.
        protectionSwitch.CheckedChanged += (_,_) => { source.ProtectionEnabled = protectionSwitch.Checked; UpdateProtectionSwitchVisual(); onProtectionChanged(protectionSwitch.Checked); };
        // Keeps the switch pinned to the right edge as the bar resizes; the fixed Location set
        // above only covers the first layout.
        topBar.Resize += (_,_) => protectionSwitch.Left = topBar.ClientSize.Width - protectionSwitch.Width - 4;
        footer.Padding=new(10,5,10,5);
        footer.Controls.Add(saveButton);
        saveButton.Click += (_,_) => SaveAndClose(source);

        content.Controls.AddRange(new Control[]{freeGroup,cycleGroup,restrictedGroup,idleGroup,passwordGroup});
        foreach(var c in new Control[]{freeStartInput,freeEndInput,restrictedStartInput,restrictedEndInput,addFreeButton,addRestrictedButton,useCycle,useLabel,lockLabel,use,locked,idleEnabled,idleLabel,idle,newPasswordLabel,confirmPasswordLabel,newPassword,confirmPassword}) c.Font=SystemFonts.MessageBoxFont!;
        // The labels get names because LayoutScheduleGroup finds them later by Name containing
        // "StartLabel" or "EndLabel".
        freeGroup.Controls.AddRange(new Control[]{new Label{Text="Bắt đầu",AutoSize=true,Name="freeStartLabel"},freeStartInput,new Label{Text="Kết thúc",AutoSize=true,Name="freeEndLabel"},freeEndInput,addFreeButton});
        restrictedGroup.Controls.AddRange(new Control[]{new Label{Text="Bắt đầu",AutoSize=true,Name="restrictedStartLabel"},restrictedStartInput,new Label{Text="Kết thúc",AutoSize=true,Name="restrictedEndLabel"},restrictedEndInput,addRestrictedButton});
        cycleGroup.Controls.AddRange(new Control[]{useCycle,useLabel,use,lockLabel,locked});
        idleGroup.Controls.AddRange(new Control[]{idleEnabled,idleLabel,idle});
        passwordGroup.Controls.AddRange(new Control[]{newPasswordLabel,newPassword,confirmPasswordLabel,confirmPassword});
        addFreeButton.Click += (_,_) => AddWindowFromInputs(freeStartInput,freeEndInput,freeGroup,freeItems);
        addRestrictedButton.Click += (_,_) => AddWindowFromInputs(restrictedStartInput,restrictedEndInput,restrictedGroup,restrictedItems);
        freeStartInput.Leave += (_,_)=>NormalizeTimeBox(freeStartInput); freeEndInput.Leave += (_,_)=>NormalizeTimeBox(freeEndInput); restrictedStartInput.Leave += (_,_)=>NormalizeTimeBox(restrictedStartInput); restrictedEndInput.Leave += (_,_)=>NormalizeTimeBox(restrictedEndInput);
        // Saved windows are added as stored, without normalization or an overlap check.
        if (source.FreeWindows!=null) foreach(var w in source.FreeWindows) AddSavedWindow(freeGroup,freeItems,w.Start,w.End);
        if (source.RestrictedWindows!=null) foreach(var w in source.RestrictedWindows) AddSavedWindow(restrictedGroup,restrictedItems,w.Start,w.End);
        content.Resize += (_,_)=>LayoutAll();
        Shown += (_,_)=>LayoutAll();
    }
    void UpdateProtectionSwitchVisual(){
        protectionSwitch.Text=protectionSwitch.Checked ? "● ĐANG BẬT":"○ ĐANG TẮT";
        protectionSwitch.BackColor=protectionSwitch.Checked?Color.FromArgb(220,245,225):Color.FromArgb(255,230,230);
        protectionSwitch.ForeColor=protectionSwitch.Checked?Color.FromArgb(20,110,55):Color.FromArgb(170,35,35);
        protectionSwitch.FlatStyle=FlatStyle.Flat;
        protectionSwitch.FlatAppearance.BorderColor=protectionSwitch.Checked?Color.SeaGreen:Color.IndianRed;
    }

    /// <summary>
    /// Accepts "H" or "HH" (minutes 0), "H:M" through "HH:MM", three digits as H+MM, and four
    /// digits as HH+MM. For example, "830" becomes 08:30, "1745" becomes 17:45, and "25" fails the
    /// hour range check at the end.
    /// </summary>
    static bool TryNormalizeTime(string raw, out string normalized){
        normalized=""; if(string.IsNullOrWhiteSpace(raw)) return false;
        string input=raw.Trim(); int h,m;
        if(input.Contains(':')){
            var p=input.Split(':'); if(p.Length!=2 || p[0].Length<1 || p[0].Length>2 || p[1].Length<1 || p[1].Length>2 || !int.TryParse(p[0],out h) || !int.TryParse(p[1],out m)) return false;
            if(p[1].Length==1) m*=10; // 8:3 -> 08:30
        }
        else{
            // Without a colon, only digits are allowed; the length then decides how the digits are
            // split into hour and minutes.
            if(input.Any(ch=>!char.IsDigit(ch))) return false;
            if(input.Length<=2){if(!int.TryParse(input,out h))return false;m=0;}
            else if(input.Length==3){if(!int.TryParse(input.Substring(0,1),out h)||!int.TryParse(input.Substring(1,2),out m))return false;}
            else if(input.Length==4){if(!int.TryParse(input.Substring(0,2),out h)||!int.TryParse(input.Substring(2,2),out m))return false;}
            else return false;
        }
        // Shared range check for both branches, so "9:75" or "2460" are rejected here after
        // parsing.
        if(h<0||h>23||m<0||m>59)return false; normalized=$"{h:00}:{m:00}";return true;
    }
    /// <summary>
    /// Invalid text is left as typed so the user can correct it; the warning appears only when Add
    /// is pressed.
    /// </summary>
    static void NormalizeTimeBox(TextBox box){ if(string.IsNullOrWhiteSpace(box.Text))return; if(TryNormalizeTime(box.Text,out var n)) box.Text=n; }
    void AddWindowFromInputs(TextBox startBox,TextBox endBox,GroupBox group,List<(TimeWindow Window,Panel Row)> items){
        // Equal start and end are rejected because such a window covers no minutes, and HasOverlap
        // would treat it as invalid anyway.
        if(!TryNormalizeTime(startBox.Text,out var start)||!TryNormalizeTime(endBox.Text,out var end)||start==end){MessageBox.Show("Vui lòng nhập giờ hợp lệ. Ví dụ: 8 → 08:00, 8:30 → 08:30, 8:3 → 08:30, 8:03 → 08:03. Giờ bắt đầu và kết thúc không được giống nhau.","HOMELAND KIDS PC",MessageBoxButtons.OK,MessageBoxIcon.Warning);return;}
        startBox.Text=start; endBox.Text=end;
        var w=new TimeWindow{Start=start,End=end};
        // The candidate list is the existing windows plus the new one; free and restricted lists
        // are never compared with each other.
        var list=items.Select(x=>x.Window).ToList(); list.Add(w);
        if(HasOverlap(list)){ MessageBox.Show("Khung giờ mới bị trùng với một khung giờ khác trong cùng danh sách.","HOMELAND KIDS PC",MessageBoxButtons.OK,MessageBoxIcon.Warning);return; }
        AddSavedWindow(group,items,start,end);
        startBox.Clear();endBox.Clear();LayoutAll();
    }
    void AddSavedWindow(GroupBox group,List<(TimeWindow Window,Panel Row)> items,string start,string end){
        var w=new TimeWindow{Start=start,End=end};
        var row=new Panel{Height=32};
        var label=new Label{Text=start+"  –  "+end,AutoSize=false,TextAlign=ContentAlignment.MiddleLeft};
        var del=new Button{Text="Xóa"};
        row.Controls.Add(label);row.Controls.Add(del);
        var item=(w,row);items.Add(item);group.Controls.Add(row);
        // The handler captures this exact tuple, whose Panel is unique to the row, so Remove drops
        // only this entry before the layout is redone.
        del.Click+=(_,_)=>{items.Remove(item);group.Controls.Remove(row);row.Dispose();LayoutAll();};
    }
    void LayoutAll(){
        // The group width never drops below 900, so a narrower panel scrolls horizontally via the
        // AutoScrollMinSize set at the end.
        int gw=Math.Max(900,content.ClientSize.Width-36), gx=10;
        int y=6;
        // y accumulates each group's height plus an 8-pixel gap, so the groups stack in a fixed
        // order: free, cycle, restricted, idle, password.
        y+=LayoutScheduleGroup(freeGroup,freeStartInput,freeEndInput,addFreeButton,freeItems,gx,y,gw)+8;
        cycleGroup.SetBounds(gx,y,gw,112); useCycle.SetBounds(20,23,gw-40,28); useLabel.AutoSize=false; useLabel.SetBounds(24,68,225,26); use.SetBounds(265,64,125,32); lockLabel.AutoSize=false; lockLabel.SetBounds(435,68,190,26); locked.SetBounds(640,64,125,32); y+=cycleGroup.Height+8;
        y+=LayoutScheduleGroup(restrictedGroup,restrictedStartInput,restrictedEndInput,addRestrictedButton,restrictedItems,gx,y,gw)+8;
        idleGroup.SetBounds(gx,y,gw,88); idleEnabled.SetBounds(20,22,520,27); idleLabel.AutoSize=false; idleLabel.SetBounds(24,54,150,26); idle.SetBounds(190,50,125,32); y+=idleGroup.Height+8;
        // Phần mật khẩu dùng layout hai cột rõ ràng, không chồng nhãn lên ô nhập.
        passwordGroup.SetBounds(gx,y,gw,126); int labelW=430; newPasswordLabel.AutoSize=false; newPasswordLabel.SetBounds(24,32,labelW-24,28); newPassword.SetBounds(labelW+18,30,gw-labelW-60,32);
        confirmPasswordLabel.AutoSize=false; confirmPasswordLabel.SetBounds(24,78,labelW-24,28); confirmPassword.SetBounds(labelW+18,76,gw-labelW-60,32); y+=passwordGroup.Height+10;
        content.AutoScrollMinSize=new(gw+24,y);
    }
    static int LayoutScheduleGroup(GroupBox group,TextBox startInput,TextBox endInput,Button addButton,List<(TimeWindow Window,Panel Row)> items,int x,int y,int width){
        // The base height of 108 leaves room for the input line, and each row adds 34. For
        // example, two rows give 176, with rows at y=68 and y=102.
        int h=108+items.Count*34; group.SetBounds(x,y,width,h);
        var sl=(Label)group.Controls.Cast<Control>().First(c=>c is Label && c.Name.Contains("StartLabel"));
        var el=(Label)group.Controls.Cast<Control>().First(c=>c is Label && c.Name.Contains("EndLabel"));
        sl.Font=SystemFonts.MessageBoxFont!; sl.AutoSize=false; sl.TextAlign=ContentAlignment.MiddleLeft; sl.SetBounds(24,31,112,30);
        startInput.SetBounds(148,30,150,32);
        el.Font=SystemFonts.MessageBoxFont!; el.AutoSize=false; el.TextAlign=ContentAlignment.MiddleLeft; el.SetBounds(326,31,116,30);
        endInput.SetBounds(452,30,150,32);addButton.SetBounds(640,29,170,34);
        // Controls[0] is the time label and Controls[1] the delete button, relying on the order in
        // which AddSavedWindow adds them.
        int ry=68;foreach(var item in items){item.Row.SetBounds(24,ry,width-52,30);item.Row.Controls[0].SetBounds(4,0,300,28);item.Row.Controls[1].SetBounds(330,0,90,28);ry+=34;}
        return h;
    }
    void SaveAndClose(Settings source){
        // The minimum length is checked on trimmed text, but the match below compares the raw
        // texts, so the confirmation must match the typed text exactly, spaces included.
        if(!string.IsNullOrWhiteSpace(newPassword.Text) && newPassword.Text.Trim().Length<4){MessageBox.Show("Mật khẩu mới phải có ít nhất 4 ký tự.","HOMELAND KIDS PC");return;}
        if(newPassword.Text!=confirmPassword.Text){MessageBox.Show("Mật khẩu mới và xác nhận mật khẩu không khớp.","HOMELAND KIDS PC");return;}
        Result=source;
        Result.UseCycleEnabled=useCycle.Checked;
        Result.UseMinutes=(int)use.Value;Result.LockMinutes=(int)locked.Value;
        Result.FreeWindows=freeItems.Select(x=>x.Window).ToList();
        Result.RestrictedWindows=restrictedItems.Select(x=>x.Window).ToList();
        // FreeEnabled follows whether any free window exists; the lunch and bedtime flags are
        // cleared on every save.
        Result.FreeEnabled=Result.FreeWindows.Count>0;Result.LunchEnabled=false;Result.BedtimeEnabled=false;
        Result.IdleShutdownEnabled=idleEnabled.Checked;Result.IdleShutdownMinutes=(int)idle.Value;
        // The OK result is set only after both password checks pass; any failure returns early and
        // keeps the dialog open.
        DialogResult=DialogResult.OK;Close();
    }
    /// <summary>
    /// Marks each minute of the day in a 1440-slot array. A window whose start is after its end
    /// wraps midnight, so 22:00–06:00 covers minutes 1320–1439 and 0–359. A minute claimed twice,
    /// or an unparsable or zero-length window, returns true. The end minute is excluded, so
    /// 08:00–09:00 and 09:00–10:00 do not overlap. The "hh\:mm" format needs two digits in each
    /// part.
    /// </summary>
    static bool HasOverlap(List<TimeWindow> windows){bool[] occ=new bool[1440];foreach(var w in windows){if(!TimeSpan.TryParseExact(w.Start,"hh\\:mm",null,out var s)||!TimeSpan.TryParseExact(w.End,"hh\\:mm",null,out var e)||s==e)return true;int a=(int)s.TotalMinutes,b=(int)e.TotalMinutes;for(int m=0;m<1440;m++){bool inside=a<b?m>=a&&m<b:m>=a||m<b;if(inside){if(occ[m])return true;occ[m]=true;}}}return false;}
}
