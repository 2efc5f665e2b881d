#!/usr/bin/env bash
# Builds the site, serves a copy of it with a database of its own, started as start.sh starts it
# but on other ports, and checks its pages over HTTP.
cd "$(dirname "$0")/.."
dotnet build src/MyNewsList.csproj -nologo -v quiet || exit 1

site=$(mktemp -d)
cp -r src/. "$site"
rm -f "$site/App_Data/news.db"
a299=$(printf 'a%.0s' {1..299})
{
    cat src/App_Data/news.sql
    for i in {1..23}; do
        content="content $i"
        [ $i = 7 ] && content="${a299}bbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbb"
        echo "INSERT INTO tb_news (news_title, news_content) VALUES ('title $i', '$content');"
    done
} | sqlite3 "$site/App_Data/news.db"

SITE=$site PORT=18080 FASTCGI_PORT=19000 bash start.sh > "$site.log" 2>&1 &
server=$!
trap 'kill $server; wait; rm -rf "$site" "$site.log"' EXIT
get() { curl -s "http://127.0.0.1:18080/$1"; }
for _ in {1..120}; do # nginx answers 502 until fastcgi-mono-server4 is up
    curl -sf -o /dev/null "http://127.0.0.1:18080/TestConnection.aspx" && break
    sleep 1
done

passed=0 failed=0
check() { # a name, then a command that succeeds when the check passes
    if "${@:2}"; then
        passed=$((passed + 1)); echo "ok: $1"
    else
        failed=$((failed + 1)); echo "FAILED: $1"
    fi
}

handler_pages() {
    local page1=$(get "ajax/NewsHandler.ashx?pageno=1&orderby=news_id")
    [ "$(grep -o '"news_id"' <<< "$page1" | wc -l)" = 10 ] &&
    [[ $page1 == '{"News":[{"news_id":"23","news_title":"title 23","news_content":"content 23"}'* ]] &&
    [ "$(get "ajax/NewsHandler.ashx?pageno=5&orderby=news_id" | grep -o '"news_id":"[0-9]*"' | tr '\n' ' ')" = '"news_id":"3" "news_id":"2" "news_id":"1" ' ] &&
    get "ajax/NewsHandler.ashx?pageno=2&orderby=news_id" | grep -qF "\"news_content\":\"$a299...\"" &&
    [ "$(get "ajax/NewsHandler.ashx?pageno=1&orderby=news_title,news_id")" = '{"News":[]}' ] &&
    [ "$(get "ajax/NewsHandler.ashx?pageno=abc&orderby=news_id")" = "$page1" ]
}

list_page() {
    local page=$(curl -s -w '%{http_code}' "http://127.0.0.1:18080/NewsList.aspx")
    [[ $page == *200 ]] && grep -q '<form method="post" action="NewsList.aspx" id="form1">' <<< "$page" &&
    grep -q 'var count = parseInt("23", 10)' <<< "$page" &&
    # 200 loads, 20 at a time: each must use a connection of its own.
    mkdir "$site/loads" && seq 200 | xargs -P 20 -I{} curl -s -o "$site/loads/{}" "http://127.0.0.1:18080/NewsList.aspx" &&
    [ "$(grep -l 'var count = parseInt("23", 10)' "$site"/loads/* | wc -l)" = 200 ]
}

check "NewsHandler gives pages of 10 as JSON" handler_pages
check "NewsList.aspx gives the article count" list_page
check "TestConnection.aspx opens the database" grep -q "数据库连接成功！" <(get TestConnection.aspx)

# From here on the copy's database cannot be opened.
rm -rf "$site/App_Data"
broken_list_page() {
    local page=$(get NewsList.aspx)
    grep -q "Error：" <<< "$page" && grep -q 'var count = parseInt("0", 10)' <<< "$page"
}
check "NewsList.aspx without a database writes the error and count 0" broken_list_page
check "TestConnection.aspx without a database gives the reason" grep -q "连接失败，错误原因：." <(get TestConnection.aspx)

[ $failed = 0 ] || cat "$site.log"
echo "$passed passed, $failed failed"
[ $failed = 0 ]
