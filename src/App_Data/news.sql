CREATE TABLE tb_news (
    news_id INTEGER PRIMARY KEY,
    news_title TEXT,
    news_content TEXT
);
