#!/bin/bash
# 启动站点，用curl和mysql检查打开页面、上传照片、提交项目
cd "$(dirname "$0")/.." && ./start.sh || exit 1
U=http://127.0.0.1:8080/CreateProject.aspx?CreationCode; j=$(mktemp); pass=0; fail=0
r=$RANDOM$$; me=$((r % 100000 + 100000)); ed=$((me + 1))
ok() { if [ "$2" = "$3" ]; then pass=$((pass + 1)); else fail=$((fail + 1)); printf 'FAIL: %s\n%s\n' "$1" "$2"; fi; }
q() { mysql -N wa -e "$1" | tr '\t' ' '; }
vs() { curl -s -b $j "$U=$1" | sed -n 's/.*id="__VIEWSTATE" value="\([^"]*\)".*/\1/p'; }
loc() { curl -s -D - -o /dev/null -b $j "$@" | sed -n 's/^Location: \(.*\)\r$/\1/p'; }
submit() { loc --data-urlencode "__VIEWSTATE=$2" -d ProjectName=P$1 -d ProjectGoal=5000 -d PeriodDays=30 --data-urlencode ProjectAddr=浙江杭州西湖区 \
    --data-urlencode "ProjectDesc=描述 一" -d ADForwardPhotoAddr=ad.jpg -d 'ADInfo=[{"toolPhotoAddr":"t.jpg"}]' --data-urlencode "FAQInfo=$3" \
    --data-urlencode "RewardInfo=[{\"amount\":10.5,\"description\":\"R$1\",\"quantity\":9},{\"amount\":50,\"description\":\"R$1\"}]" "$U=$1"; }
p=$(q "REPLACE INTO \`User\` VALUES ($me,'c$r@x.cn','小明'),($ed,'e@x.cn','编辑'); INSERT INTO DataAuthorization VALUES ($ed,'$me');
    INSERT INTO ProjectProposal(CatetoryID,CategoryDesc) VALUES ($me,'科技$r'); SELECT LAST_INSERT_ID()")
for c in A B C; do q "INSERT INTO ProjectCreationCode VALUES ('$r$c',$p,'编辑$r',0)"; done

ok "未登录：重定向到登录页" "$(loc "$U=${r}A")" /Account/Login.aspx?MainTab=UserLogin
curl -s -c $j "http://127.0.0.1:8080/Account/Login.aspx?UserId=$me" >/dev/null
ok "没有创建码：重定向到错误页" "$(loc ${U%\?*})" /Home/ErrorPage.aspx
ok "打开页面：分类、编辑、帮助文字" "$(curl -s -b $j "$U=${r}A" | grep -o '"lbl\(Ca\|Ed\|FA\|Pr\)[^"]*">[^<]*')" "$(printf '"lblCategory">科技%s\n"lblEditor">编辑%s\n"lblFAQINFO">回答支持者常问的问题。\n"lblProjectOwnerMessage1">编辑%s' $r $r $r)"

out=$(curl -s -b $j -F "__VIEWSTATE=$(vs ${r}A)" -F ProjectAvatar=@tests/photo.jpg "$U=${r}A"); n=src/ProjectPics/${r}A$me$me
ok "上传照片：回调和四种尺寸" "${out:0:35} $([ -s ${n}_Original.jpg ] && file -b ${n}{280X210,200X150,140X105,105X80}.jpg | grep -o '[0-9]*x[0-9]*, c')" \
    "<script>parent.callbackUpload({\"fil $(printf '%s, c\n' 280x210 200x150 140x105 105x80)"

v=$(vs ${r}A); h=$(submit ${r}A "$v" '[{"title":"T1","answer":"A1","sequance":1},{"title":"T2","answer":"A2","sequance":2}]')
id=$(q "SELECT ProjectID FROM Project WHERE CreationCode='${r}A'")
ok "提交项目：数据库、邮件、重定向" "$(q "SELECT ProjectName,Goal,DATEDIFF(DueDate,CreateTime),CityCode,CategoryID,UserID,Editor,Status,ADPhoto FROM Project WHERE ProjectID=$id;
    SELECT Amount,Description,Quantity FROM ProjectReward WHERE ProjectID=$id; SELECT Sequnce,QuestionTitle,Answer FROM ProjectFAQ WHERE ProjectID=$id;
    SELECT Addr FROM ProjectADPhoto WHERE ProjectID=$id; SELECT IsUsed FROM ProjectCreationCode WHERE CreateCode='${r}A'; SELECT ActiveTypeId,UserId FROM Active WHERE ProjectId=$id;
    SELECT \`From\`,\`To\`,MsgCategory,Status,CreatedBy,ProposalId,Content LIKE '%P${r}A%西湖区%30天%5000元%描述&nbsp;一%' FROM Message WHERE ProjectId=$id")
$(grep -l "<c$r@x.cn>" src/App_Data/mail/*.eml | wc -l) $h" "P${r}A 5000.00 30 330100 $me $me 编辑$r Pending ad.jpg
10.50 R${r}A 9
50.00 R${r}A NULL
1 T1 A1
2 T2 A2
t.jpg
1
1 $me
$me $ed UserProject Pending 小明 NULL 1
1 /Account/Settings.aspx?tab=projectlist"
ok "创建码已用：不能再打开或提交" "$(loc "$U=${r}A") $(submit ${r}A "$v" '') $(q "SELECT COUNT(*) FROM Project WHERE CreationCode='${r}A'")" "/Home/ErrorPage.aspx  1"

submit ${r}B "$(vs ${r}B)" '' >/dev/null
ok "FAQInfo为空：项目保存，没有FAQ" "$(q "SELECT COUNT(DISTINCT p.ProjectID),COUNT(f.ID) FROM Project p LEFT JOIN ProjectFAQ f USING(ProjectID) WHERE CreationCode='${r}B'")" "1 0"
v=$(vs ${r}C); q "DELETE FROM ProjectCreationCode WHERE CreateCode='${r}C'"; submit ${r}C "$v" "[{\"title\":\"C$r\",\"answer\":\"A\",\"sequance\":1}]" >/dev/null
ok "创建码被删除：事务回滚" "$(q "SELECT COUNT(*) FROM Project WHERE CreationCode='${r}C' UNION ALL SELECT COUNT(*) FROM ProjectReward WHERE Description='R${r}C'
    UNION ALL SELECT COUNT(*) FROM ProjectFAQ WHERE QuestionTitle='C$r'" | tr -d '\n')" 000

echo "$pass passed, $fail failed"
[ $fail = 0 ]
